/*
 * Runs a numbered, step-by-step tutorial spread over the Level01 and MainMenu scenes. Start reads
 * the saved step from PlayerPrefs and either loads the scene that step belongs to or runs it
 * there. From then on each NextTut call increments tutStep, and Tut performs that step's switch
 * case: it swaps the message text, shows pointer objects from hands.hand, toggles children of
 * hands.parentBlock, and may call LevelData, StaffEnemy or CartUpgrade. Some cases advance again
 * at once or act later from a coroutine. The cases that write the Tut key (4, 25, 40, 70) decide
 * where a later launch resumes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;

public class ManagerTut : MonoBehaviour {
	/// <summary>
	/// Assigned in Start, so it is null until this object's Start has run.
	/// </summary>
	public static ManagerTut instance {get; set;}

	[System.Serializable]
	public struct Hand{
		public GameObject[] hand;
		[Space]
		public GameObject parentBlock;
		public byte[] countTower;
	}
	/// <summary>
	/// Driven only through its open and close triggers; the child of its first child holds the
	/// message Text that tutText caches.
	/// </summary>
	public Animator panelTutSms;
	/// <summary>
	/// Current step, and the value that some steps save under the Tut key. Renumbering the switch
	/// cases would shift those saved resume points.
	/// </summary>
	public int tutStep;
	Text tutText;
	public Hand hands;
	public GameObject nextBtn, pause;
	/// <summary>
	/// map.horizontal is locked at steps 0 and 26, and the vertical scrolling of pan1 and pan3 at
	/// step 29.
	/// </summary>
	public ScrollRect pan1, pan3, map;
	public GameObject blueTriangle, tutBlock;

	/// <summary>
	/// Build-task index, set to 0 through 8 at steps 5, 8, 14, 22, 46, 47, 52, 63 and 66; this
	/// class only writes it.
	/// </summary>
	[HideInInspector]public byte curNum;
	public GameObject tower1, tower2;

	Scene currentScene;
	public CartUpgrade cart1, cart2;

	void Start () {
		instance = this;
		currentScene = SceneManager.GetActiveScene ();
		// tutText is looked up only on this branch, so Tut must not run once TutorialEnd is "yes"
		// or tutText stays null.
		if (PlayerPrefs.GetString ("TutorialEnd")!="yes") {
			tutText = panelTutSms.transform.GetChild (0).GetChild (0).GetComponent<Text> ();
			// Only the saved values 0, 5, 25 and 40 lead anywhere below; any other saved step sets
			// tutStep but starts nothing.
			tutStep = PlayerPrefs.GetInt ("Tut");

			if (PlayerPrefs.GetInt ("Tut") == 0) {
				Tut();
			} else if (PlayerPrefs.GetInt ("Tut") == 5) {
				
				// From any other scene Level01 is loaded instead of running step 5 here.
				if (currentScene.name != "Level01") {
					StartCoroutine (GameLoader.instance.Load ("Level01"));
				} else {
					Tut ();
				}
			} else if (PlayerPrefs.GetInt ("Tut") == 25) {
				// Step 25 goes on in MainMenu, where the battle's victory leads.
				if (currentScene.name != "MainMenu") {
					StartCoroutine (GameLoader.instance.Load ("MainMenu"));
				} else {
					Tut25 ();
				}
			} else if (PlayerPrefs.GetInt ("Tut") == 40) {
				if (currentScene.name != "Level01") {
					StartCoroutine (GameLoader.instance.Load ("Level01"));
				} else {
					// A saved 40 resumes through NextTut, so step 41 runs, not step 40 again.
					NextTut ();
				}
			}
		} else if (tower1 != null) {
			Destroy (tower1);
			Destroy (tower2);
		}
	}

	void Tut25(){
		// DeleteAll wipes every saved key, TutorialEnd included, before the step and a fixed start
		// state are written back.
		PlayerPrefs.DeleteAll ();
		PlayerPrefs.SetInt ("Tut", 25);
		tutStep = 25;
		PlayerPrefs.SetInt ("lastOpenFlag", 1);
		// "numLvl" + 0 builds the key numLvl0, which gets the value 3.
		PlayerPrefs.SetInt ("numLvl" + 0, 3);

		PlayerPrefs.SetInt ("coins", 4500);
		PlayerPrefs.SetInt ("gems", 10);
		// The live GameMenu values are set too, because GameMenu does not reread the keys just
		// written.
		GameMenu.instance.coinsVal = 4500;
		GameMenu.instance.gemsVal = 10;
		// Moves to step 26, the start of the upgrade part.
		NextTut ();
	}

	/// <summary>
	/// Every step change goes through here. Cases 11, 19, 21, 23 and 32 call it themselves, so one
	/// call can run two steps in a row; at 19, for example, step 20 runs at once.
	/// </summary>
	public void NextTut(){
		tutStep++;
		Tut ();
	}
	/// <summary>
	/// Closes the panel, waits 0.5 s, then swaps the text and reopens it, so the old text stays
	/// visible while the panel closes.
	/// </summary>
	IEnumerator Sms(string t){
		panelTutSms.SetTrigger ("close");
		yield return new WaitForSeconds (0.5f);
		tutText.text = t;
		panelTutSms.SetTrigger ("open");
	}
	IEnumerator ArrowMenu(){
		yield return new WaitForSeconds (0.5f);
		hands.hand [2].SetActive (true);
	}
	/// <summary>
	/// Used at steps 9 and 15: after 3 s it clears the tutorialBreak that steps 7 and 11 set, and
	/// flags a new wave on StaffEnemy.
	/// </summary>
	IEnumerator Break(){
		yield return new WaitForSeconds (3.0f);
		StaffEnemy.instance.tutorialBreak = false;
		StaffEnemy.instance.newWave = true;
	}

	/// <summary>
	/// Performs the action of the current tutStep only. Steps 57, 59, 61, 69 and any above 70 have
	/// no case, so reaching them changes nothing until NextTut is called again.
	/// </summary>
	void Tut(){
		switch(tutStep){
		// The opening step in MainMenu shows the first message and parentBlock, shows the next
		// button and locks horizontal map scrolling.
		case 0:
			panelTutSms.gameObject.SetActive (true); 
			tutText.text = "Commander!";
			hands.hand [0].SetActive (true); 
			hands.parentBlock.SetActive (true);
			nextBtn.SetActive (true); 
			map.horizontal = false;
			break;
		case 1: 
			panelTutSms.gameObject.SetActive (true); 
			tutText.text = "Aliens threaten our existence! At the moment they are attacking our base.";
			break;
		case 2: 
			panelTutSms.gameObject.SetActive (true); 
			tutText.text = "Immediately go into battle.";
			hands.hand [0].SetActive (false); hands.hand [1].SetActive (true);
			hands.parentBlock.transform.GetChild (2).gameObject.SetActive (false);
			hands.parentBlock.transform.GetChild (4).gameObject.SetActive (false);
			nextBtn.SetActive (false); 
			break;
		case 3:
			hands.hand [1].SetActive (false);
			hands.parentBlock.transform.GetChild (6).gameObject.SetActive (false);
			StartCoroutine (ArrowMenu ());
			break;
		// Shows nothing; it saves 5 so the next launch resumes at the Level01 tower-building task.
		case 4: PlayerPrefs.SetInt ("Tut",tutStep + 1);
			break;
			//ЗАДАЧА 1
		case 5: panelTutSms.gameObject.SetActive (true); 
			tutText.text = "The enemy is on the way, build five towers."; 
			hands.hand [0].SetActive (true); curNum = 0;
			hands.parentBlock.SetActive (true);
			// Closes hexes 0 to 2 (see CloseHex), shows both preset towers and hides the pause
			// button.
			CloseHex (2); tower1.SetActive (true); tower2.SetActive (true);
			pause.SetActive(false);

			// Step 41 passes 3 here instead of 2.
			LoadAssetbunle.instance.AddBundles (2);
			break;

		case 6:
			StartCoroutine (Sms ("Good. Now call the wave. Double-click the button."));
			hands.hand [0].SetActive (false); hands.hand [1].SetActive (true);
			hands.parentBlock.transform.GetChild (0).gameObject.SetActive (false);
			hands.parentBlock.transform.GetChild (2).gameObject.SetActive (true);
			// Each building task ends with CancelAct and ClearColor before the next instruction
			// appears; steps 9, 15, 47, 48, 53, 60, 64 and 67 repeat the pair.
			LevelData.instance.CancelAct ();
			LevelData.instance.ClearColor ();
			break;

		case 7:
			panelTutSms.SetTrigger ("close");
			hands.hand [1].SetActive (false);
			hands.parentBlock.transform.GetChild (0).gameObject.SetActive (true);
			// Stays set until Break clears it, started 3 s later at step 9.
			StaffEnemy.instance.tutorialBreak = true;
			break;

		case 8:
			tutText.text = "Build a few more towers.";
			panelTutSms.SetTrigger ("open");
			curNum = 1;
			hands.hand [0].SetActive (true);
			hands.parentBlock.transform.GetChild (2).gameObject.SetActive (false);
			break;

		case 9: panelTutSms.SetTrigger ("close");
			hands.hand [0].SetActive (false);
			hands.parentBlock.transform.GetChild (2).gameObject.SetActive (true);
			LevelData.instance.CancelAct ();
			LevelData.instance.ClearColor ();

			// mech[0] of tower 0 is switched off and ActiveMech applies it. Steps 14, 15 and 22
			// toggle mech[2] and mech[0] the same way.
			LevelData.instance.activeMech.tower [0].mech [0] = false; LevelData.instance.ActiveMech ();

			StartCoroutine (Break ());
			break;

		case 10:
			panelTutSms.SetTrigger ("open");
			tutText.text = "Enemies of green color damage the area. Be carefully!";
			hands.hand [2].SetActive (true);
			nextBtn.SetActive (true);
			// Freezes time 0.3 s after the message opens, unless next was pressed first; step 12
			// restores timeScale to 1.
			StartCoroutine (Pause ());
			break;
		// NextTut runs step 12 first, which sets timeScale back to 1 and closes the panel; only
		// then is tutorialBreak set, and tutStep ends at 12.
		case 11:
			NextTut ();
			StaffEnemy.instance.tutorialBreak = true;
			break;

		case 12:
			Time.timeScale = 1.0f;
			panelTutSms.SetTrigger ("close");
			hands.hand [2].SetActive (false);
			nextBtn.SetActive (false);
			break;

		case 13:
			panelTutSms.SetTrigger ("open");
			tutText.text = "The enemy is gathering strength.";
			hands.hand [2].SetActive (true);
			nextBtn.SetActive (true);
			break;
			//ЗАДАЧА 2
		case 14:
			StartCoroutine (Sms ("Build a few towers with cannon."));
			hands.hand [2].SetActive (false);
			nextBtn.SetActive (false);
			hands.hand [3].SetActive (true);
			LevelData.instance.activeMech.tower [0].mech [2] = true; LevelData.instance.ActiveMech ();
			hands.parentBlock.transform.GetChild (2).gameObject.SetActive (false);
			curNum = 2; 
			break;

		case 15:
			StartCoroutine (Sms ("The towers have different speed of construction and purpose."));
			hands.hand [2].SetActive (true);
			nextBtn.SetActive (true);
			hands.hand [3].SetActive (false);
			LevelData.instance.CancelAct ();
			LevelData.instance.ClearColor ();
			hands.parentBlock.transform.GetChild (2).gameObject.SetActive (false);
			LevelData.instance.activeMech.tower [0].mech [2] = false; LevelData.instance.ActiveMech ();
			StartCoroutine (Break ());
			break;

		case 16:
			StartCoroutine (Sms ("The tower with cannon has a large safety margin but it is being built for a long time and can not attack air targets."));
			hands.hand [2].SetActive (true);
			nextBtn.SetActive (true);
			hands.hand [3].SetActive (false);
			hands.parentBlock.transform.GetChild (2).gameObject.SetActive (false);
			break;

		case 17:
			panelTutSms.SetTrigger ("close");
			hands.hand [2].SetActive (false);
			nextBtn.SetActive (false);
			break;

		case 18:
			panelTutSms.SetTrigger ("open");
			tutText.text = "Call the next wave. Double-click the button.";
			hands.hand [2].SetActive (false);
			nextBtn.SetActive (false);
			hands.parentBlock.transform.GetChild (0).gameObject.SetActive (false);
			break;

		case 19:
			// Goes straight on to 20; steps 21 and 23 do the same to reach 22 and 24.
			NextTut ();
			break;
		case 20: StartCoroutine (Sms ("For calling a wave before the timer expires, additional energy is given."));
			hands.hand [1].SetActive (false);
			break;
			//ЗАДАЧА 3
		case 21:
			NextTut ();
			break;

		case 22: StartCoroutine (Sms ("Destroy the remaining enemies."));
			curNum = 3;
			hands.parentBlock.transform.GetChild (0).gameObject.SetActive (true);
			LevelData.instance.activeMech.tower [0].mech [0] = true;
			LevelData.instance.activeMech.tower [0].mech [2] = true;
			LevelData.instance.ActiveMech ();
			break;
		case 23: NextTut ();
			break;
		case 24:
			panelTutSms.SetTrigger ("close");
			hands.hand [1].SetActive (false);
			break;
		// Also saved, so a later Start in MainMenu goes through Tut25.
		case 25: 
			PlayerPrefs.SetInt ("Tut", 25);
			print (PlayerPrefs.GetInt ("Tut")+" tut step");
			StartCoroutine (VictoryMessage ());
			break;
		// Same layout as step 0, reached from Tut25 after the reset.
		case 26: 
			tutText.text = "Good Commander! Let's do an improvement for the towers.";
			panelTutSms.gameObject.SetActive (true); 
			hands.hand [0].SetActive (true); 
			hands.parentBlock.SetActive (true);
			nextBtn.SetActive (true); 
			map.horizontal = false;
			break;

		case 27: 
			nextBtn.SetActive (false);
			hands.hand [3].SetActive (true); 
			hands.hand [0].SetActive (false);
			hands.parentBlock.transform.GetChild (1).gameObject.SetActive (false);
			break; 

		case 28: 
			hands.hand [3].SetActive (false);
			hands.parentBlock.transform.GetChild (2).gameObject.SetActive (false);
			StartCoroutine (ArrowUpgrades ());
			break; 
		case 29: 
			StartCoroutine (Sms ("Make an improvement in the MG turret."));
			hands.hand [4].SetActive (false);
			StartCoroutine (ArrowCart ());
			hands.parentBlock.transform.GetChild (4).gameObject.SetActive (false);
			pan3.vertical = pan1.vertical = false;
			break; 

		case 30:
			StartCoroutine (Sms ("Good Commander! We began to explore the improvement."));
			hands.parentBlock.transform.GetChild (4).gameObject.SetActive (true);
			hands.hand [5].SetActive (false);
			hands.hand [0].SetActive (true);
			nextBtn.SetActive (true);
			break; 

		case 31:
			StartCoroutine (Sms ("As the complexity of the improvement increases, the time for its study will increase. Now while you are training, the improvements will be completed immediately."));
			hands.hand [0].SetActive (true); 
			nextBtn.SetActive (true);
			// GameObject.Find matches the instantiated card by its clone name. The card must exist
			// when this step runs, or the GetComponent call throws on null.
			GameObject o =GameObject.Find("mech1Tut(Clone)");
			cart1 = o.GetComponent<CartUpgrade> ();
			break; 	

		case 32:
			NextTut ();
			break; 	

		case 33:
			// Uses cart1, filled in at step 31.
			cart1.EndUpgrade ();
			StartCoroutine(Sms ("Good Commander! Now study the armor for acid attacks."));
			hands.hand [6].SetActive (true);
			hands.hand [0].SetActive (false);
			nextBtn.SetActive (false);
			hands.parentBlock.transform.GetChild (4).gameObject.SetActive (true);
			hands.parentBlock.transform.GetChild (6).gameObject.SetActive (false);
			break; 		

		case 34:
			hands.parentBlock.transform.GetChild (6).gameObject.SetActive (false);
			break; 

		case 35:
			StartCoroutine(Sms ("Note that some improvements have a blue triangle"));
			hands.parentBlock.transform.GetChild (6).gameObject.SetActive (true);
			blueTriangle.SetActive(true);
			hands.hand [6].SetActive (false);
			hands.hand [0].SetActive (true);
			nextBtn.SetActive (true);
			break; 	

		case 36:
			// Same lookup as at step 31, for the armor card that is finished at once below.
			GameObject o1 =GameObject.Find("1armor1Tut(Clone)");
			cart2 = o1.GetComponent<CartUpgrade> ();
			StartCoroutine(Sms ("Such improvements require activation on the battlefield. While improvements without a blue triangle, will come into effect immediately after studying."));
			blueTriangle.SetActive(false);
			cart2.EndUpgrade ();
			break; 

		case 37: 
			StartCoroutine(Sms ("And now let's move to the next fight, check the improvements and learn the second type of missions."));
			hands.hand [7].SetActive (true);
			hands.hand [0].SetActive (false);
			nextBtn.SetActive (false);
			hands.parentBlock.transform.GetChild(8).gameObject.SetActive (true);
			break; 
		case 38:
			hands.hand [7].SetActive (false);
			hands.hand [8].SetActive (true);
			break; 

		case 39:
			hands.hand [8].SetActive (false);
			hands.hand[1].SetActive(true);
			hands.parentBlock.transform.GetChild (1).gameObject.SetActive (true);
			hands.parentBlock.transform.GetChild (3).gameObject.SetActive (false);
			hands.parentBlock.transform.GetChild (4).gameObject.SetActive (false);
			hands.parentBlock.transform.GetChild (5).gameObject.SetActive (false);
			hands.parentBlock.transform.GetChild (6).gameObject.SetActive (false);
			hands.parentBlock.transform.GetChild (7).gameObject.SetActive (false);
			hands.parentBlock.transform.GetChild (8).gameObject.SetActive (false);
			break; 

		case 40:
			hands.hand[1].SetActive(false);
			StartCoroutine (ArrowMenu ());
			hands.parentBlock.transform.GetChild (8).gameObject.SetActive (true);
			// Saving 40 makes a later Start load Level01 and continue at step 41.
			PlayerPrefs.SetInt ("Tut", 40);
			break;

		case 41:
			panelTutSms.gameObject.SetActive (true); 
			tutText.text = "This is the second type of mission Commander. "; 
			hands.hand [2].SetActive (true);
			hands.parentBlock.SetActive (true);
			nextBtn.SetActive (true);
			// Closes only hexes 0 and 1, one fewer than at step 5.
			CloseHex (1); 
			tower1.SetActive (true); 
			tower2.SetActive (true);
			hands.parentBlock.transform.GetChild (0).gameObject.SetActive (true);
			hands.parentBlock.transform.GetChild (5).gameObject.SetActive (true);

			LoadAssetbunle.instance.AddBundles (3);
			pause.SetActive(false);
			break;

		case 42:
			StartCoroutine (Sms ("On the map are placed control points, at the start they are green. They change color if they are captured by the enemy."));
			break;
		case 43:
			StartCoroutine (Sms ("If all control points are captured you will lose."));
			break;
		case 44:
			StartCoroutine (Sms ("When you capture control points, you is given energy."));
			break;
		case 45:
			panelTutSms.gameObject.SetActive (true); 
			StartCoroutine (Sms ("Ok! Let's start creating protection. "));
			break;
		case 46:
			StartCoroutine (Sms ("Build three MG towers. To build a large number of towers, you can draw on the screen."));
			hands.hand[2].SetActive(false);
			nextBtn.SetActive (false);
			hands.hand[0].SetActive(true);
			curNum = 4;
			break;
		case 47:
			curNum = 5;
			StartCoroutine (Sms ("Now build three towers with cannon."));
			hands.hand [0].SetActive (false);
			hands.hand [3].SetActive (true);
			hands.parentBlock.transform.GetChild (4).gameObject.SetActive (true);
			hands.parentBlock.transform.GetChild (5).gameObject.SetActive (false);
			LevelData.instance.CancelAct ();
			LevelData.instance.ClearColor ();
			break;
		case 48: 
			StartCoroutine (Sms ("Start the battle!"));
			hands.hand [3].SetActive (false);
			hands.hand [1].SetActive (true);
			hands.parentBlock.transform.GetChild (5).gameObject.SetActive (true);
			hands.parentBlock.transform.GetChild (0).gameObject.SetActive (false);
			LevelData.instance.CancelAct ();
			LevelData.instance.ClearColor ();
			break;

		case 49:
			hands.hand [1].SetActive (false);
			panelTutSms.SetTrigger ("close");
			hands.parentBlock.transform.GetChild (5).gameObject.SetActive (true);
			hands.parentBlock.transform.GetChild (0).gameObject.SetActive (true);
			break;
		case 50: 
			// FindEnemy advances to step 51 once no EnemyScript is left.
			StartCoroutine (FindEnemy ());		
			break;
		case 51: 
			panelTutSms.SetTrigger ("open");
			tutText.text = "The first wave is repulsed, but the enemy destroyed several towers.";
			hands.hand [2].SetActive (true);
			nextBtn.SetActive (true);
			break;
		case 52: 
			StartCoroutine (Sms ("Build MG towers."));
			curNum = 6;
			hands.parentBlock.transform.GetChild (4).gameObject.SetActive (false);
			hands.hand [2].SetActive (false);
			nextBtn.SetActive (false);
			hands.hand [0].SetActive (true);
			break;

		case 53:
			StartCoroutine (Sms ("Good! Now you need to activate the improvements that you researched."));
			hands.parentBlock.transform.GetChild (4).gameObject.SetActive (true);
			hands.hand [0].SetActive (false);
			hands.hand [2].SetActive (true);
			nextBtn.SetActive (true);
			LevelData.instance.CancelAct ();
			LevelData.instance.ClearColor ();
			break;
		case 54:
			StartCoroutine (Sms ("Enable the enhancement mode."));
			hands.hand [2].SetActive (false);
			nextBtn.SetActive (false);
			hands.hand [4].SetActive (true);
			hands.parentBlock.transform.GetChild (3).gameObject.SetActive (false);
			tutBlock.SetActive (true);
			break;
		case 55: 
			hands.hand [4].SetActive (false);
			hands.hand [0].SetActive (true);
			hands.parentBlock.transform.GetChild (3).gameObject.SetActive (true);
			hands.parentBlock.transform.GetChild (4).gameObject.SetActive (false);
			break;
		case 56:
			StartCoroutine (Sms ("Increase damage."));
			break;

		// Steps 57 and 59 have no case, so the messages of steps 56 and 58 stay on screen through
		// them.
		case 58:
			StartCoroutine (Sms ("Now increase the armor for acid attacks."));
			hands.hand [0].SetActive (false);
			hands.hand [5].SetActive (true);
			hands.parentBlock.transform.GetChild (4).gameObject.SetActive (true);
			hands.parentBlock.transform.GetChild (5).gameObject.SetActive (false);
			break;

		case 60:
			StartCoroutine (Sms ("Perfectly! Start a new battle."));
			hands.hand [5].SetActive (false);
			LevelData.instance.CancelAct ();
			// Steps 60, 64 and 67 each start the next wave through StaffEnemy's PrepareNextWave
			// coroutine.
			StartCoroutine (StaffEnemy.instance.PrepareNextWave ());
			LevelData.instance.ClearColor ();
			tutBlock.SetActive (false);
			hands.parentBlock.transform.GetChild (5).gameObject.SetActive (true);
			hands.parentBlock.transform.GetChild (0).gameObject.SetActive (false);
			break;

		case 62:
			panelTutSms.SetTrigger ("close");
			hands.parentBlock.transform.GetChild (0).gameObject.SetActive (true);
			break;

		case 63: 
			panelTutSms.SetTrigger ("open");
			tutText.text = "Build MG towers.";
			curNum = 7;
			hands.parentBlock.transform.GetChild (4).gameObject.SetActive (false);
			hands.hand [0].SetActive (true);
			break;

		case 64: 
			StartCoroutine (Sms ("Start the battle!"));
			LevelData.instance.CancelAct ();
			LevelData.instance.ClearColor ();
			StartCoroutine (StaffEnemy.instance.PrepareNextWave ());
			hands.parentBlock.transform.GetChild (4).gameObject.SetActive (true);
			hands.parentBlock.transform.GetChild (0).gameObject.SetActive (false);
			hands.hand [0].SetActive (false);
			break;
		case 65:
			panelTutSms.SetTrigger ("close");
			hands.parentBlock.transform.GetChild (0).gameObject.SetActive (true);
			break;

		case 66: 
			panelTutSms.SetTrigger ("open");
			tutText.text = "Build MG towers.";
			curNum = 8;
			hands.parentBlock.transform.GetChild (4).gameObject.SetActive (false);
			hands.hand [0].SetActive (true);
			break;

		case 67:
			panelTutSms.SetTrigger ("close");
			LevelData.instance.CancelAct ();
			LevelData.instance.ClearColor ();
			StartCoroutine (StaffEnemy.instance.PrepareNextWave ());

			hands.parentBlock.transform.GetChild (0).gameObject.SetActive (false);
			hands.parentBlock.transform.GetChild (4).gameObject.SetActive (true);
			hands.hand [0].SetActive (false);
			break; 

		case 68:
			hands.parentBlock.transform.GetChild (0).gameObject.SetActive (true);
			break;
		case 70: 
			// Saves 69 rather than 70 along with TutorialEnd, so Start takes the finished branch
			// from now on; it also sets the starting boost counts to 10, 5 and 5.
			PlayerPrefs.SetInt ("Tut", 69);
			PlayerPrefs.SetString ("TutorialEnd", "yes");
			PlayerPrefs.SetInt ("boostHp",10);PlayerPrefs.SetInt ("boostLaser",5);PlayerPrefs.SetInt ("boostEnergy",5);
			StartCoroutine (TrainedMessage ());
			break;
		}
	}

	/// <summary>
	/// Polls once a second and advances exactly once. The first check runs before any wait, so with
	/// no enemies present it advances immediately.
	/// </summary>
	IEnumerator FindEnemy(){
		bool done = false;
		while (!done) {
			EnemyScript[] en = FindObjectsOfType<EnemyScript> ();
			if (en.Length <= 0) {
				done = true;
				NextTut ();
			} else {
				en = null;
			}
			yield return new WaitForSeconds (1.0f);
		}

	}
	/// <summary>
	/// ArrowCart and ArrowUpgrades show pointers 5 and 4 one second after steps 29 and 28.
	/// </summary>
	IEnumerator ArrowCart(){
		yield return new WaitForSeconds (1.0f);
		hands.hand [5].SetActive (true);
	}
	IEnumerator ArrowUpgrades(){
		yield return new WaitForSeconds (1.0f);
		hands.hand [4].SetActive (true);
	}
	/// <summary>
	/// VictoryMessage and TrainedMessage reopen the panel 1.5 s after steps 25 and 70; unlike Sms,
	/// they do not close it first.
	/// </summary>
	IEnumerator VictoryMessage(){
		yield return new WaitForSeconds (1.5f);
		panelTutSms.SetTrigger ("open");
		tutText.text = "The more stars the more coins! The coins is needed to improve the towers.";
	}
	IEnumerator TrainedMessage(){
		yield return new WaitForSeconds (1.5f);
		panelTutSms.SetTrigger ("open");
		tutText.text = "Congratulations Commander! You have been trained.";
	}
	IEnumerator Pause(){
		yield return new WaitForSeconds (0.3f);
		if (tutStep == 10) Time.timeScale = 0;
	}
	/// <summary>
	/// Sets close on every hex counted by panelHex's children, then reopens each one with an index
	/// above n, so hexes 0 to n stay closed. With n = 2 and six hexes, 0, 1 and 2 stay closed and 3
	/// to 5 are open. hex needs at least as many entries as panelHex has children.
	/// </summary>
	void CloseHex(int n){
		for (int a = 0; a < LevelData.instance.panelHex.childCount; a++) {
			LevelData.instance.hex [a].scrHex.close = true;
			if (a > n) {
				LevelData.instance.hex [a].scrHex.close = false;
			}
		}
	}
}
