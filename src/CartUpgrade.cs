/*
 * Runs one upgrade card in the menu. Start finds the card's UI parts and shows its cost, title,
 * text and duration. Begin takes the coins, marks the card busy and starts SaveTime. SaveTime
 * reads the current year, month, day, hour and minute from a time server, adds the duration in
 * MemoryDate and hands the finish date to CheckUpgrade. TxtMinus then shows the time left, the
 * fill bar and the gem price, and closes the upgrade when almost no time remains. MinusHours cuts
 * three hours from the stored duration and reruns SaveTime, while SetCart writes the card's
 * Upgrade values into the shared stats in OverallTechCannon or Boost.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class CartUpgrade : MonoBehaviour{
	/// <summary>
	/// Holds one card's effect values, which only SetCart reads; which fields take effect depends
	/// on the cart index SetCart is given.
	/// </summary>
	[System.Serializable]
    public struct Upgrade{
    	/// <summary>
    	/// Level steps are added whole to lvlUpgradeForMech in SetCart; quFire is added only by the
    	/// case for index 4.
    	/// </summary>
    	public byte weapon1Lvl ;
		public byte weapon2Lvl ;
		public byte shieldLvl ;
		public byte armorLvl ;
		public byte lvlStop ;
		public byte quFire ;

		/// <summary>
		/// Most floats are fractions: SetCart grows a stat by stat * value (damage 100 with 0.1
		/// gives 110) and shrinks cost, reloadRate and timeCall the same way (cost 50 with 0.2
		/// gives 40); dropDamage, damExpl and shell are added as flat amounts.
		/// </summary>
		public float damage ;
		public float radiusDamage ;
		public float damExpl ;
		public float dropDamage ;
		public float radius ;
		public float cost ;
		public float timeCall ;
		public float reloadRate ;
		public float maxShield ;
		public float restoreTime ;
		public float maxHp;
		public float shell;
		public float spin;

		/// <summary>
		/// A true flag turns the skill on in SetCart; a false one leaves the current value, so a
		/// card never turns a skill off.
		/// </summary>
		public bool skill1;
		public bool skill2;
		public bool skill3;
    	/// <summary>
    	/// Used only when SetCart gets 6: numBoost picks the boost (0 HP, 1 laser, 2 energy),
    	/// rangeBoost and boost are added, and timeRestore is subtracted.
    	/// </summary>
    	[Header ("Boost")] 
    	public byte numBoost; 
    	public byte numRadius; 
    	public float boost;
    	public float timeRestore;
    	public float rangeBoost;
    }
    /// <summary>
    /// Coins that Begin takes and that SaveTime gives back when the time server fails.
    /// </summary>
    public int cost;
    public byte forTut;
    /// <summary>
    /// Begin does nothing unless btnWork is true and btn is false; Begin then sets btn and
    /// isUpgrade, so a card is paid for only once.
    /// </summary>
    public bool btnWork, isUpgrade, btn;
    /// <summary>
    /// Prefix of this card's PlayerPrefs keys; SaveTime compares it with "nameCartUpgrade/" +
    /// numCart to tell whether the start was already stored.
    /// </summary>
    [HideInInspector] public string nameMemory;
    /// <summary>
    /// numCart indexes CheckUpgrade's date records for this card; both numbers are passed to
    /// GameMenu.ChoseUpgrade and CheckUpgrade.MemoryUpgrade.
    /// </summary>
    [HideInInspector] public byte numCart, numCartInLine;

    private Text txtTime;
    /// <summary>
    /// Duration in minutes, built from day, hour and minut in Start; the bar's fill is a ratio
    /// against it.
    /// </summary>
    private float timeOpen;
    private Image imgBar, iconTech;

	[Space][Header ("Time Open")]
	public float minut;
    public float hour;
    public float day;
    public float month;
    public float year;
    /// <summary>
    /// Each array has its slots in the order minute, hour, day, month, year; memoryDate ends up
    /// holding the finish date sent to CheckUpgrade.
    /// </summary>
    private float[] memoryDate = new float[5], timeDone = new float[5], timeLocal = new float[5];

    [Space]public Upgrade upgrade;
    /// <summary>
    /// Set by TxtMinus from the time left, never below 1.
    /// </summary>
    private int gemPrice;
    public string des, title;
    public Sprite spriteOpen, spriteClose;
    private Text gemPriceTxt;
    private GameObject gem, gemT;
    private Text minusHTxt;

	/// <summary>
	/// Every UI part is found by child index (5 cost, 1 title, 4 description, 3 bar and gem group,
	/// 6 time text, 7 the minus group), so reordering the card's children breaks these lookups.
	/// </summary>
	void Start (){
		transform.GetChild (5).GetComponent <Text> ().text = cost.ToString ();
		imgBar = transform.GetChild (3).GetChild (1).GetComponent<Image> ();
        txtTime = transform.GetChild (6).GetChild (1).GetComponent<Text> ();
        iconTech = transform.GetChild (3).GetChild (2).GetChild (0).GetComponent<Image> ();
        gemPriceTxt = transform.GetChild (3).GetChild (2).GetChild (2).GetComponent<Text> ();

        gem = transform.GetChild (3).GetChild (2).GetChild (2).gameObject;
        gemT = transform.GetChild (3).GetChild (2).GetChild (1).gameObject;
        // Hides both gem objects and shows the open icon, which is the card's idle look.
        FinishNow (false);

        // gemPrice still holds its field value here; TxtMinus writes the computed price.
        gemPriceTxt.text = gemPrice.ToString ();

        txtTime.text = day + "d " + hour + "h " + minut + "min";
        minusHTxt = transform.GetChild (7).GetChild (0).GetComponent <Text> ();
        // Example: 1d 2h 30min gives 1440 + 120 + 30 = 1590. It is computed once, so later cuts by
        // MinusHours leave it unchanged.
        timeOpen = day * 1440 + hour * 60 + minut;
		transform.GetChild (1).GetComponent <Text> ().text = title;
		transform.GetChild (4).GetComponent <Text> ().text = des;

    }

	/// <summary>
	/// Unity clamps fillAmount to 0..1, so a curT above timeOpen shows a full bar.
	/// </summary>
	private void ShowImgBar (float curT){//curTime!
		imgBar.fillAmount = curT / timeOpen;
		print (curT + " /" + timeOpen);
	}

    /// <summary>
    /// True shows the gem price and the closed icon; false hides them and shows the open icon.
    /// </summary>
    private void FinishNow(bool act){
    	gem.SetActive (act);	gemT.SetActive (act);
        if (act) iconTech.sprite = spriteClose;
        else iconTech.sprite = spriteOpen;
    }

	/// <summary>
	/// Applies upgrade to the shared stats. Values 0 to 5 edit the matching veh array and
	/// lvlUpgradeForMech[e], 6 edits Boost, and any other value does nothing. Multipliers compound:
	/// two calls with damage 0.1 turn 100 into 121.
	/// </summary>
	public void SetCart (int e){
        switch (e){
            case 0: 
            	// Every entry of the array gets the same change, so all levels of this cart type
            	// move together.
            	for (int i = 0; i < OverallTechCannon.instance.veh01.Length; i++) { //SET CART LEVEL
            		OverallTechCannon.instance.veh01[i].damage += OverallTechCannon.instance.veh01[i].damage * upgrade.damage; 
            		OverallTechCannon.instance.veh01[i].radius += OverallTechCannon.instance.veh01[i].radius * upgrade.radius;
                    OverallTechCannon.instance.veh01[i].radiusDamage += OverallTechCannon.instance.veh01[i].radiusDamage* upgrade.radiusDamage;
                    OverallTechCannon.instance.veh01[i].cost -= OverallTechCannon.instance.veh01[i].cost * upgrade.cost;
                    OverallTechCannon.instance.veh01[i].reloadRate -= OverallTechCannon.instance.veh01[i].reloadRate * upgrade.reloadRate;
                    OverallTechCannon.instance.veh01[i].maxHp += OverallTechCannon.instance.veh01[i].maxHp * upgrade.maxHp;
                    // Only this case scales maxShield.
                    OverallTechCannon.instance.veh01[i].maxShield += OverallTechCannon.instance.veh01[i].maxShield * upgrade.maxShield;
            	}
                OverallTechCannon.instance.lvlUpgradeForMech[e].dropDamage += upgrade.dropDamage;
                OverallTechCannon.instance.lvlUpgradeForMech[e].damExpl += upgrade.damExpl;
                // timeCall shrinks by its own fraction: 10 with 0.2 becomes 8.
                OverallTechCannon.instance.lvlUpgradeForMech[e].timeCall -= OverallTechCannon.instance.lvlUpgradeForMech[e].timeCall * upgrade.timeCall;

                OverallTechCannon.instance.lvlUpgradeForMech[e].spin += OverallTechCannon.instance.lvlUpgradeForMech[e].spin * upgrade.spin;

                OverallTechCannon.instance.lvlUpgradeForMech[e].weapon1 += upgrade.weapon1Lvl;//SET CART SKILLS
                OverallTechCannon.instance.lvlUpgradeForMech[e].weapon2 += upgrade.weapon2Lvl;
                OverallTechCannon.instance.lvlUpgradeForMech[e].shield += upgrade.shieldLvl;
                OverallTechCannon.instance.lvlUpgradeForMech[e].armor += upgrade.armorLvl;
                OverallTechCannon.instance.lvlUpgradeForMech[e].lvlStop += upgrade.lvlStop;
                if (upgrade.skill1) OverallTechCannon.instance.lvlUpgradeForMech[e].skill1 = upgrade.skill1;

            	break;
            case 1: 
            	for (int i = 0; i < OverallTechCannon.instance.veh02.Length; i++) { //SET CART LEVEL
                 	OverallTechCannon.instance.veh02[i].damage += OverallTechCannon.instance.veh02[i].damage * upgrade.damage; 
                    OverallTechCannon.instance.veh02[i].radius += OverallTechCannon.instance.veh02[i].radius * upgrade.radius;
                    OverallTechCannon.instance.veh02[i].radiusDamage += OverallTechCannon.instance.veh02[i].radiusDamage* upgrade.radiusDamage;
                    OverallTechCannon.instance.veh02[i].cost -= OverallTechCannon.instance.veh02[i].cost * upgrade.cost;
                    OverallTechCannon.instance.veh02[i].reloadRate -= OverallTechCannon.instance.veh02[i].reloadRate * upgrade.reloadRate;
                    OverallTechCannon.instance.veh02[i].maxHp += OverallTechCannon.instance.veh02[i].maxHp * upgrade.maxHp;
                    // For this type the shell count is added flatly, and maxShield is not touched.
                    OverallTechCannon.instance.veh02[i].maxShell  += upgrade.shell;
            	}
                OverallTechCannon.instance.lvlUpgradeForMech[e].dropDamage += upgrade.dropDamage;
                OverallTechCannon.instance.lvlUpgradeForMech[e].damExpl += upgrade.damExpl;
                OverallTechCannon.instance.lvlUpgradeForMech[e].timeCall -= OverallTechCannon.instance.lvlUpgradeForMech[e].timeCall * upgrade.timeCall;

                OverallTechCannon.instance.lvlUpgradeForMech[e].spin += OverallTechCannon.instance.lvlUpgradeForMech[e].spin * upgrade.spin;

                OverallTechCannon.instance.lvlUpgradeForMech[e].weapon1 += upgrade.weapon1Lvl;//SET CART SKILLS
                OverallTechCannon.instance.lvlUpgradeForMech[e].weapon2 += upgrade.weapon2Lvl; 
                OverallTechCannon.instance.lvlUpgradeForMech[e].shield += upgrade.shieldLvl; 
                OverallTechCannon.instance.lvlUpgradeForMech[e].armor += upgrade.armorLvl; 
                OverallTechCannon.instance.lvlUpgradeForMech[e].lvlStop += upgrade.lvlStop ;
                if (upgrade.skill1) OverallTechCannon.instance.lvlUpgradeForMech[e].skill1 = upgrade.skill1;
                if (upgrade.skill2) OverallTechCannon.instance.lvlUpgradeForMech[e].skill2 = upgrade.skill2;
                if (upgrade.skill3) OverallTechCannon.instance.lvlUpgradeForMech[e].skill3 = upgrade.skill3;
            	break;
            case 2: 
            	for (int i = 0; i < OverallTechCannon.instance.veh03.Length; i++) { //SET CART LEVEL
                 	OverallTechCannon.instance.veh03[i].damage += OverallTechCannon.instance.veh03[i].damage * upgrade.damage; 
                    OverallTechCannon.instance.veh03[i].radius += OverallTechCannon.instance.veh03[i].radius * upgrade.radius;
                    OverallTechCannon.instance.veh03[i].radiusDamage += OverallTechCannon.instance.veh03[i].radiusDamage* upgrade.radiusDamage;
                    OverallTechCannon.instance.veh03[i].cost -= OverallTechCannon.instance.veh03[i].cost * upgrade.cost;
                    OverallTechCannon.instance.veh03[i].reloadRate -= OverallTechCannon.instance.veh03[i].reloadRate * upgrade.reloadRate;
                    OverallTechCannon.instance.veh03[i].maxHp += OverallTechCannon.instance.veh03[i].maxHp * upgrade.maxHp;
                    OverallTechCannon.instance.veh03[i].maxShell += upgrade.shell;
            	}
                OverallTechCannon.instance.lvlUpgradeForMech[e].dropDamage += upgrade.dropDamage;
                OverallTechCannon.instance.lvlUpgradeForMech[e].damExpl += upgrade.damExpl;
                OverallTechCannon.instance.lvlUpgradeForMech[e].timeCall -= OverallTechCannon.instance.lvlUpgradeForMech[e].timeCall * upgrade.timeCall; 

                OverallTechCannon.instance.lvlUpgradeForMech[e].spin += OverallTechCannon.instance.lvlUpgradeForMech[e].spin * upgrade.spin;

                OverallTechCannon.instance.lvlUpgradeForMech[e].weapon1 += upgrade.weapon1Lvl;//SET CART SKILLS
                OverallTechCannon.instance.lvlUpgradeForMech[e].weapon2 += upgrade.weapon2Lvl; 
                OverallTechCannon.instance.lvlUpgradeForMech[e].shield += upgrade.shieldLvl; 
                OverallTechCannon.instance.lvlUpgradeForMech[e].armor += upgrade.armorLvl; 
                OverallTechCannon.instance.lvlUpgradeForMech[e].lvlStop += upgrade.lvlStop ;
                if (upgrade.skill1) OverallTechCannon.instance.lvlUpgradeForMech[e].skill1 = upgrade.skill1;
                if (upgrade.skill2) OverallTechCannon.instance.lvlUpgradeForMech[e].skill2 = upgrade.skill2;
            	break;
            case 3: 
            	// This type only gets radius, cost and maxHp from the per-entry loop.
            	for (int i = 0; i < OverallTechCannon.instance.veh04.Length; i++) { //SET CART LEVEL
                    OverallTechCannon.instance.veh04[i].radius += OverallTechCannon.instance.veh04[i].radius * upgrade.radius;
                    OverallTechCannon.instance.veh04[i].cost -= OverallTechCannon.instance.veh04[i].cost * upgrade.cost;
                    OverallTechCannon.instance.veh04[i].maxHp += OverallTechCannon.instance.veh04[i].maxHp * upgrade.maxHp;
            	}
                OverallTechCannon.instance.lvlUpgradeForMech[e].dropDamage += upgrade.dropDamage;
                OverallTechCannon.instance.lvlUpgradeForMech[e].damExpl += upgrade.damExpl;
                OverallTechCannon.instance.lvlUpgradeForMech[e].timeCall -= OverallTechCannon.instance.lvlUpgradeForMech[e].timeCall * upgrade.timeCall;//SET CART SKILLS
                OverallTechCannon.instance.lvlUpgradeForMech[e].weapon1 += upgrade.weapon1Lvl;
                OverallTechCannon.instance.lvlUpgradeForMech[e].weapon2 += upgrade.weapon2Lvl; 
                OverallTechCannon.instance.lvlUpgradeForMech[e].shield += upgrade.shieldLvl; 
                OverallTechCannon.instance.lvlUpgradeForMech[e].armor += upgrade.armorLvl; 
                OverallTechCannon.instance.lvlUpgradeForMech[e].lvlStop += upgrade.lvlStop ;
                if (upgrade.skill1) OverallTechCannon.instance.lvlUpgradeForMech[e].skill1 = upgrade.skill1;
            	break;
            case 4:
            	for (int i = 0; i < OverallTechCannon.instance.veh05.Length; i++) { //SET CART LEVEL
                 	OverallTechCannon.instance.veh05[i].damage += OverallTechCannon.instance.veh05[i].damage * upgrade.damage; 
                    OverallTechCannon.instance.veh05[i].radius += OverallTechCannon.instance.veh05[i].radius * upgrade.radius;
                    OverallTechCannon.instance.veh05[i].radiusDamage += OverallTechCannon.instance.veh05[i].radiusDamage* upgrade.radiusDamage;
                    OverallTechCannon.instance.veh05[i].cost -= OverallTechCannon.instance.veh05[i].cost * upgrade.cost;
                    OverallTechCannon.instance.veh05[i].reloadRate -= OverallTechCannon.instance.veh05[i].reloadRate * upgrade.reloadRate;
            	}
                OverallTechCannon.instance.lvlUpgradeForMech[e].timeCall -= OverallTechCannon.instance.lvlUpgradeForMech[e].timeCall * upgrade.timeCall;//SET CART SKILLS

                OverallTechCannon.instance.lvlUpgradeForMech[e].spin += OverallTechCannon.instance.lvlUpgradeForMech[e].spin * upgrade.spin;

                OverallTechCannon.instance.lvlUpgradeForMech[e].dropDamage += upgrade.dropDamage;
                OverallTechCannon.instance.lvlUpgradeForMech[e].damExpl += upgrade.damExpl;
                OverallTechCannon.instance.lvlUpgradeForMech[e].weapon1 += upgrade.weapon1Lvl;
                OverallTechCannon.instance.lvlUpgradeForMech[e].weapon2 += upgrade.weapon2Lvl; 
                OverallTechCannon.instance.lvlUpgradeForMech[e].shield += upgrade.shieldLvl; 
                OverallTechCannon.instance.lvlUpgradeForMech[e].armor += upgrade.armorLvl; 
                // Only this case adds quFire, and it adds no lvlStop.
                OverallTechCannon.instance.lvlUpgradeForMech[e].quFire += upgrade.quFire ;

            	break;
            case 5: 
            	// Only radius, cost and reloadRate change per entry here.
            	for (int i = 0; i < OverallTechCannon.instance.veh06.Length; i++) {//SET CART LEVEL
                    OverallTechCannon.instance.veh06[i].radius += OverallTechCannon.instance.veh06[i].radius * upgrade.radius;
                    OverallTechCannon.instance.veh06[i].cost -= OverallTechCannon.instance.veh06[i].cost * upgrade.cost;
                    OverallTechCannon.instance.veh06[i].reloadRate -= OverallTechCannon.instance.veh06[i].reloadRate * upgrade.reloadRate;
            	}
                OverallTechCannon.instance.lvlUpgradeForMech[e].timeCall -= OverallTechCannon.instance.lvlUpgradeForMech[e].timeCall * upgrade.timeCall;//SET CART SKILLS
                OverallTechCannon.instance.lvlUpgradeForMech[e].lvlStop += upgrade.lvlStop;
                OverallTechCannon.instance.lvlUpgradeForMech[e].dropDamage += upgrade.dropDamage;
                OverallTechCannon.instance.lvlUpgradeForMech[e].damExpl += upgrade.damExpl;
                OverallTechCannon.instance.lvlUpgradeForMech[e].weapon1 += upgrade.weapon1Lvl;
                OverallTechCannon.instance.lvlUpgradeForMech[e].weapon2 += upgrade.weapon2Lvl; 
                OverallTechCannon.instance.lvlUpgradeForMech[e].shield += upgrade.shieldLvl; 
                OverallTechCannon.instance.lvlUpgradeForMech[e].armor += upgrade.armorLvl; 
                if (upgrade.skill1) OverallTechCannon.instance.lvlUpgradeForMech[e].skill1 = upgrade.skill1;
            	break;

            // numBoost values other than 0, 1 and 2 change nothing.
            case 6: print ("boost " + upgrade.numBoost);
            	if (upgrade.numBoost == 0) {//SET BOOST HP
                	Boost.instance.boostHp.numRadius += upgrade.numRadius;
                	Boost.instance.boostHp.radiusHp += upgrade.rangeBoost;
            		Boost.instance.boostHp.percentHp += upgrade.boost;
            		// Here timeRestore is subtracted as a flat amount, not as a fraction like
            		// timeCall.
            		Boost.instance.boostHp.timeRestore -= upgrade.timeRestore;
            	}else if (upgrade.numBoost == 1) {
                	Boost.instance.boostLaser.radius += upgrade.rangeBoost;
                	Boost.instance.boostLaser.dam += upgrade.boost;
                	Boost.instance.boostLaser.timeRestore -= upgrade.timeRestore;
            	}else if (upgrade.numBoost == 2) {
            		// The cast drops the fraction, so a boost of 2.7 adds 2 energy.
            		Boost.instance.boostEnergy.energy += (int)upgrade.boost;
            		Boost.instance.boostEnergy.timeRestore-= upgrade.timeRestore; 
            		}
                break;
        }
	}

	/// <summary>
	/// Sets the button's "click" animation flag; BtnBeginUpgrade(Animator) clears it again.
	/// </summary>
	public void PointerDown (Animator btn){
    	btn.SetBool ("click" , true);
		if (!btnWork || isUpgrade) return;
    }

    public void BtnBeginUpgrade (Animator btn){
    	btn.SetBool ("click" , false);
        // The coroutine runs on this card, so Unity stops it if the card is disabled or destroyed
        // before it finishes.
        StartCoroutine (LinkToServer.instance.GetTime(this));//BEGIN UPGRADE
	}

	/// <summary>
	/// The splash screen covers the cart reload. The second wait delays RemoveChosenCarts until a
	/// second after the splash closes.
	/// </summary>
	IEnumerator Renew (){
		GameMenu.instance.splashLoad.SetActive (true);
		yield return new WaitForSeconds (1);
		GameMenu.instance.LoadUpgradeCarts (numCart);
		GameMenu.instance.splashLoad.SetActive (false);
		yield return new WaitForSeconds (1);
		GameMenu.instance.RemoveChosenCarts();
	}

	/// <summary>
	/// Acts only while the tutorial is still running; once "TutorialEnd" is "yes", this call does
	/// nothing.
	/// </summary>
	public void EndUpgrade (){
    	if (PlayerPrefs.GetString ("TutorialEnd") != "yes") {
    		CheckUpgrade.instance.UpgradeDone (numCart);//CHECK OFF UPGRADE!!!
    		StartCoroutine (Renew ());
    		ManagerTut.instance.NextTut ();
    	}
	}

    public void Begin(){
    	if (!btnWork || btn) return;
		AudioManager.instance.Play ("Click1");
      	// With too few coins the call ends here, having only played the click sound.
      	if (GameMenu.instance.coinsVal < cost) return;

      	// Coins are deducted and saved before the remote time is fetched; SaveTime gives them back
      	// when the time server can't be reached.
      	GameMenu.instance.coinsVal -= cost;
    	PlayerPrefs.SetInt ("coins" , GameMenu.instance.coinsVal);
      	GameMenu.instance.splashLoad.SetActive (true);
    	// Set before SaveTime runs, so a second press during the request is ignored.
    	btn = true;
    	isUpgrade = true;
		imgBar.fillAmount = 1;
		imgBar.color = Color.black;
		// statusCart[3] colours the card frame for the busy state.
		transform.GetChild (2).GetComponent<Image>().color = GameMenu.instance.statusCart [3];
        transform.GetChild (5).gameObject.SetActive (false);//COST TEXT
		// Child 7 is the group whose text TxtMinus sets to "Finish Now!" or "-3 hours".
		transform.GetChild (7).gameObject.SetActive (true);
    	GameMenu.instance.ChoseUpgrade (numCart, numCartInLine);//create button cart in left panel

    	// SaveTime ends in TxtMinus, which closes the splash opened above; on failure Renew closes
    	// it.
    	StartCoroutine (SaveTime ());

    	if (PlayerPrefs.GetString ("TutorialEnd") != "yes") {
		    // Only tutorial steps 29 and 34 move on when an upgrade starts.
		    if (ManagerTut.instance.tutStep == 29 || ManagerTut.instance.tutStep == 34) ManagerTut.instance.NextTut ();
		}
    }

    /// <summary>
    /// Blocked until the tutorial is finished; the card itself is handed to ShowAds.
    /// </summary>
    public void Ads(){
    	if (PlayerPrefs.GetString ("TutorialEnd") != "yes") return;
    	GameMenu.instance.splashLoad.SetActive(true);
    	ShowAds.instance.ShowAdsMinusHours (this);
    }

    /// <summary>
    /// Takes 180 minutes off the remaining duration. A cut saved earlier is loaded first, so
    /// repeated cuts build on each other rather than on the inspector values.
    /// </summary>
    public void MinusHours(){ print ("minus");
    	// a counts whole hours while splitting; b holds the minutes still to take off.
    	float a = 0, b = 180;//min in 3 hour
    	if (PlayerPrefs.HasKey (nameMemory + "minusHour")) {
	    	minut = PlayerPrefs.GetFloat (nameMemory + "minusMinut");
        	hour = PlayerPrefs.GetFloat (nameMemory + "minusHour");
        	day = PlayerPrefs.GetFloat (nameMemory + "minusDay");
        	print ("data load");
        }
    	// If only minutes are left, they drop to 0, because the hour and day branches need hours
    	// or days to work on.
    	if (minut > 0) {
    		b -= minut;
    		minut = 0;
    	}
    	// Hours are turned into minutes, b is taken off, and the result is split back. For
    	// example, 5h 20min gives 300 - 160 = 140, which becomes 2h 20min. b keeps only what the
    	// hours could not cover (1h 0min leaves 120), which the day branch then takes.
    	if (hour > 0) {
    		hour = hour * 60 - b;
    		while (hour >= 60) {
    			hour -= 60;
    			a++;
    		}
    		if (hour > 0) minut = hour;
    		b = hour < 0 ? -hour : 0;
    		hour = a;
    		a = 0;
    	}
    	// This runs when the hours could not cover the cut. One day is borrowed as 1440 minutes:
    	// 1d 0h 0min gives 1440 - 180 = 1260, which becomes 0d 21h 0min.
    	if (b > 0 && day > 0) {
    		float d = 24;
    		day--;
    		d = d * 60 - b;
    		while (d >= 60) {
    			d -= 60;
    			a++;
    		}
    		if (d > 0) minut = d;
            // The hour branch has already left hour at 0 when b is still above 0. Example: 1d 1h
            // leaves b at 120, and 1440 - 120 = 1320 gives 22h, so the result is 0d 22h.
            hour = a;
            a = b = 0;
    	}
    	// The "yes" string makes HasKey find the key next time; the float written to the same key
    	// right after replaces it.
    	PlayerPrefs.SetString (nameMemory + "minusHour", "yes");
    	PlayerPrefs.SetFloat (nameMemory + "minusMinut", minut);
    	PlayerPrefs.SetFloat (nameMemory + "minusHour", hour);
    	PlayerPrefs.SetFloat (nameMemory + "minusDay", day);

    	// The overload with no argument reruns SaveTime, so the shorter duration is counted again
    	// from the server's current time.
    	BtnBeginUpgrade ();
    }

	/// <summary>
	/// Takes no coins; it works on an upgrade that has already been paid for.
	/// </summary>
	public void BtnBeginUpgrade (){
    	isUpgrade = true;
        StartCoroutine (SaveTime ());

		txtTime.text = day + "d " + hour + "h " + minut + "min";
        TxtMinus ();
	}

    /// <summary>
    /// Refreshes the card from CheckUpgrade's record for numCart, calling LeftoverTimeToUpgrade on
    /// it before reading dateInSec.
    /// </summary>
    public void TxtMinus (){
        transform.GetChild (7).gameObject.SetActive (true);
        CheckUpgrade.instance.LeftoverTimeToUpgrade (numCart);
        ShowImgBar (CheckUpgrade.instance.date [numCart].dateInSec);
        
        // 180 is the amount MinusHours cuts, so at or below it the label offers to finish instead.
        if (CheckUpgrade.instance.date [numCart].dateInSec <= 180) minusHTxt.text = "Finish Now!";
        else minusHTxt.text = "-3 hours";

        // At 2 or less the upgrade counts as finished: the record is cleared, the gems are hidden
        // and the cart list is reloaded.
        if (CheckUpgrade.instance.date [numCart].dateInSec <= 2) {
            CheckUpgrade.instance.UpgradeDone(numCart);//UPGRADE OFF
            FinishNow (false);
            GameMenu.instance.LoadUpgradeCarts (numCart);
        }

        // dateInSec is a float, so the division keeps its fraction before rounding: 3000 gives 25,
        // 100 gives 1, and 50 rounds to 0, which the next line raises to 1.
        gemPrice = Mathf.RoundToInt (CheckUpgrade.instance.date [numCart].dateInSec / 120);//1gem = 2min in upgrade
        if (gemPrice == 0) gemPrice = 1;
        gemPriceTxt.text = gemPrice.ToString ();
        GameMenu.instance.splashLoad.SetActive (false);
    }

	/// <summary>
	/// Adds the duration to the server time unit by unit, with at most one carry each. Example: it
	/// is now 14:50 and the duration is 0d 3h 20min; 50 + 20 = 70 leaves 10 and carries one hour,
	/// 14 + 3 + 1 = 18 stays, so the finish is 18:10.
	/// </summary>
	void MemoryDate (float i, float h, float d, float m, float y){
		timeDone [0] = i + minut;
		timeDone [1] = h + hour;
		timeDone [2] = d + day;
		timeDone [3] = m + month;
		timeDone [4] = y + year;
		// Units are handled smallest first, so a carry raised into timeDone at step k is already
		// counted when step k+1 runs.
		for (int k = 0; k < 5; k++) {
			if (k == 0){
				timeLocal [k] = timeDone [k] - 60;
				// The test is strictly greater than zero, so a sum of exactly 60 is kept as 60,
				// and a sum over 120 keeps a remainder above 60 because only one carry is taken.
				if (timeLocal [k] > 0) {
					timeDone [1]++;
					memoryDate [k] = timeLocal [k];
				}else memoryDate [k] = timeDone [k];
			}
			if (k == 1){
				timeLocal [k] = timeDone [k] - 24;
				if (timeLocal [k] > 0) {
					timeDone [2]++;
					memoryDate [k] = timeLocal [k];
				}else memoryDate [k] = timeDone [k];
			}
			if (k == 2){
				// Months 4, 6, 9 and 11 count 30 days and all other months 31; the month read here
				// is taken before its own carry at step 3.
				if (timeDone [3] == 4 || timeDone [3] == 6 || timeDone [3] == 9 || timeDone [3] == 11) {
					timeLocal [k] = timeDone [k] - 30;
				}else timeLocal [k] = timeDone [k] - 31;

				if (timeLocal [k] > 0) {
					timeDone [3]++;
					memoryDate [k] = timeLocal [k];
				}else memoryDate [k] = timeDone [k];
			}
			if (k == 3){
				// Month 13 becomes 1 and moves the year on by one; 12 stays 12.
				timeLocal [k] = timeDone [k] - 12;
				if (timeLocal [k] > 0) {
					timeDone [4]++;
					memoryDate [k] = timeLocal [k];
				}else memoryDate [k] = timeDone [k];
			}
			if (k == 4){
				memoryDate [k] = timeDone [k];
			}
		}
		// Hands the finish date to CheckUpgrade together with the key prefix and both card
		// numbers.
		CheckUpgrade.instance.MemoryUpgrade (nameMemory, memoryDate, numCart, numCartInLine);
	}

	/// <summary>
	/// Fetches the five date parts, computes the finish date and refreshes the card; on failure it
	/// undoes the start and reloads. The WWW locals share the duration fields' names and hide them
	/// in this method, so minut.text here is the server response, not the field.
	/// </summary>
	IEnumerator SaveTime(){
		using WWW year = new WWW ("https://timeserver.example/timeServer/year.php");
		using WWW month = new WWW ("https://timeserver.example/timeServer/month.php");
		using WWW day = new WWW ("https://timeserver.example/timeServer/day.php");
		using WWW hour = new WWW ("https://timeserver.example/timeServer/hour.php");
		using WWW minut = new WWW ("https://timeserver.example/timeServer/minut.php");
		// The constructors have already started all five requests, so waiting on them one after
		// another still lets them load together.
		yield return year;
		yield return month;
		yield return day;
		yield return hour;
		yield return minut;
		// With no time the date can't be saved: a start not yet saved for this card gets its coins
		// and its line back, and the cards are reloaded as saved.
		if (year.error != null || month.error != null || day.error != null || hour.error != null || minut.error != null) {
			if (PlayerPrefs.GetString ("nameCartUpgrade/" + numCart) != nameMemory) {
				GameMenu.instance.coinsVal += cost;
				PlayerPrefs.SetInt ("coins" , GameMenu.instance.coinsVal);
				PlayerPrefs.SetString ("activeLine" + numCart, "0");
			}
			StartCoroutine (Renew ());
			yield break;
		}
		// float.Parse throws on text that is not a number, which ends the coroutine before
		// MemoryDate runs.
		float i = float.Parse (minut.text);
		float h = float.Parse (hour.text);
		float d = float.Parse (day.text);
		float m = float.Parse (month.text);
		float y = float.Parse (year.text);
		MemoryDate (i, h, d, m, y);

        // Runs after MemoryDate has handed the new record to CheckUpgrade, so the time left is
        // read against the new finish date.
        TxtMinus ();
	}
}

/// <summary>
/// Record with a time value and two arrays; date has five slots, the same count as memoryDate, and
/// leftoverDate has three.
/// </summary>
[System.Serializable]
public class NeedDate{
    public float dateInSec;
    public float []date = new float [5], leftoverDate = new float [3];
}
