/*
 * Tracks up to eight timed cart upgrades kept in PlayerPrefs, one slot per cart index.
 * MemoryUpgrade saves a cart name, its line and a five-field due date, then reloads the slots.
 * CheckUpgrades, usually reached through Deffered, compares a supplied current date with each
 * filled slot and either finishes the upgrade or works out the time left. Finishing raises the
 * access counter for that cart's line in GameMenu, saves it and frees the slot. All date arrays
 * share one index order: 0 minute, 1 hour, 2 day, 3 month, 4 year.
 */
using UnityEngine;
using UnityEngine.UI;

public class CheckUpgrade : MonoBehaviour
{
    public static CheckUpgrade instance { get; set; }

    bool upgradeDone;

    /// <summary>
    /// Slot names; CheckUpgrades skips a slot whose entry is null or empty, which is how a free
    /// slot is marked.
    /// </summary>
    public string[] nameCart = new string[8];

    public NeedDate[] date = new NeedDate[8];

    float[] nowDate = new float[5];//5 date

    /// <summary>
    /// Key suffixes per field index, filled in Start before NameCart runs, because NameCart builds
    /// its PlayerPrefs keys from them.
    /// </summary>
    string[] nameDate = new string[5];

    void Start()
    {
        instance = this;
        #region name date
        nameDate[4] = "year";
        nameDate[3] = "month";
        nameDate[2] = "day";
        nameDate[1] = "hour";
        nameDate[0] = "min";
        #endregion

        NameCart();
    }

    /// <summary>
    /// Reloads every slot's name and its five due fields from PlayerPrefs, using the cart name plus
    /// a field suffix, the same keys MemoryUpgrade writes.
    /// </summary>
    void NameCart()
    {
        for (int u = 0; u < 8; u++)
        {
            nameCart[u] = PlayerPrefs.GetString("nameCartUpgrade/" + u);

            for (int dv = 4; dv > -1; dv--)
                date[u].date[dv] = PlayerPrefs.GetFloat(nameCart[u] + nameDate[dv]);
        }
    }
    /// <summary>
    /// needDate must hold at least five values in minute-to-year order. The line number is stored
    /// under the cart name, which is where UpgradeDone reads it.
    /// </summary>
    public void MemoryUpgrade(string name, float[] needDate, byte numCart, byte numCartInLine)
    {
        print(name + " line " + numCartInLine);
        PlayerPrefs.SetString("nameCartUpgrade/" + numCart, name);

        PlayerPrefs.SetInt(name + "line", numCartInLine);
        #region datas
        PlayerPrefs.SetFloat(name + "min", needDate[0]);
        PlayerPrefs.SetFloat(name + "hour", needDate[1]);
        PlayerPrefs.SetFloat(name + "day", needDate[2]);
        PlayerPrefs.SetFloat(name + "month", needDate[3]);
        PlayerPrefs.SetFloat(name + "year", needDate[4]);
        #endregion
        print(PlayerPrefs.GetInt(name + "line"));
        NameCart();
    }

    public void CheckUpgrades(float i, float h, float d, float m, float y)
    {
        #region needDate
        nowDate[4] = y;
        nowDate[3] = m;
        nowDate[2] = d;
        nowDate[1] = h;
        nowDate[0] = i;
        #endregion
        // When the year, month, day and hour checks all fail, a slot can still finish if every
        // field of now is at least its due value. For example, with the same year, month, day and
        // hour, now minute 30 against due minute 20 counts five fields.
        for (int v = 0; v < 8; v++)
        {
            byte j = 0;
            if (nameCart[v] == null || nameCart[v] == string.Empty) continue;
            {
                upgradeDone = false;
                // A later year finishes the upgrade here, and so does a later month or day when the
                // higher fields are equal.
                if (nowDate[4] > date[v].date[4])
                {
                    print("upgrade done through year");
                    upgradeDone = true;
                }
                else if (nowDate[4] == date[v].date[4] && nowDate[3] > date[v].date[3])
                {
                    print("upgrade done through month");
                    upgradeDone = true;
                }
                else if (nowDate[4] == date[v].date[4] && nowDate[3] == date[v].date[3] && nowDate[2] > date[v].date[2])
                {
                    print("upgrade done through day");
                    upgradeDone = true;
                }
                // Hour decides only when the date is equal and the upgrade is not already done.
                if (!upgradeDone && nowDate[4] == date[v].date[4] && nowDate[3] == date[v].date[3] && nowDate[2] == date[v].date[2] && nowDate[1] > date[v].date[1])
                {
                    upgradeDone = true;
                    print("upgrade done through hour");
                }
                // Counts fields from year down to minute where now is not earlier than due; j
                // reaches 5 only when all five pass.
                for (int z = 4; z > -1; z--)
                {
                    if (!upgradeDone)
                    {
                        if (nowDate[z] >= date[v].date[z])
                        {
                            j++;
                        }
                        if (j >= 5)
                        {
                            upgradeDone = true;
                            print("upgrade");
                        }
                        else if (j < 5 && z == 0)
                        {
                            print("upgrade dont done");
                        }
                    }
                }
                if (upgradeDone)
                {
                    UpgradeDone(v);
                }
                else
                {
                    LeftoverTimeToUpgrade(v); 
                }
            }
        }
    }

    /// <summary>
    /// The line is read while nameCart[ee] is still set, because the cart name is the key prefix.
    /// The counter key built from slot and line is the one LoadCurUpgradeInLine reads back.
    /// Clearing the name makes later checks skip this slot.
    /// </summary>
    public void UpgradeDone(int ee)
    {
        AudioManager.instance.Play("UpgrMenu");
        int u = PlayerPrefs.GetInt(nameCart[ee] + "line");
        print(" Line # " + u + " was change// name cart memory" + nameCart[ee]);
        GameMenu.instance.prefabCarts[ee].numAccessUpgrCart[u]++;
        PlayerPrefs.SetInt("numAccessUpgrCart" + ee + "/" + u, GameMenu.instance.prefabCarts[ee].numAccessUpgrCart[u]);

        PlayerPrefs.SetString("nameCartUpgrade/" + ee, null);
        nameCart[ee] = null;

        PlayerPrefs.SetString("activeLine" + ee, "0");//open line

    }
    /// <summary>
    /// Restores the counters for eight carts and four lines each from the keys UpgradeDone saves.
    /// </summary>
    void LoadCurUpgradeInLine()
    {
        for (int v = 0; v < 8; v++)
        {
            for (int o = 0; o < 4; o++)
            {
                GameMenu.instance.prefabCarts[v].numAccessUpgrCart[o] = PlayerPrefs.GetInt("numAccessUpgrCart" + v + "/" + o);
            }
        }
    }

    /// <summary>
    /// Borrows across fields like subtraction by hand: e.g. due 10h05, now 8h50 gives -45 min, so
    /// 15 min and 1 hour. A due date in the next month adds the current month's days, counted as
    /// CartUpgrade's MemoryDate counts them.
    /// </summary>
    public void LeftoverTimeToUpgrade(int e)
    {
        float i = date[e].date[0] - nowDate[0];
        float h = date[e].date[1] - nowDate[1];
        float d = date[e].date[2] - nowDate[2];
        if (date[e].date[3] != nowDate[3]) d += nowDate[3] == 4 || nowDate[3] == 6 || nowDate[3] == 9 || nowDate[3] == 11 ? 30 : 31;
        print("need data" + date[e].date[2] + " /" + date[e].date[1] + " /" + date[e].date[0] + " / cur data " + nowDate[2] + " /" + nowDate[1] + " /" + nowDate[0]);
        // Minute, hour and day are handled in that order so that each borrow reaches the next
        // field before it is stored. For example, with minutes not negative, due day 5 hour 2 and
        // now day 4 hour 20 give h = -18, so 6 hours and d = 0.
        for (int u = 0; u < 3; u++)
        {
            if (u == 0)
            {
                if (i < 0)
                {
                    h--;
                    date[e].leftoverDate[0] = i + 60;
                }
                else
                {
                    date[e].leftoverDate[0] = i;
                }
            }
            else if (u == 1)
            {
                if (h < 0)
                {
                    d--;
                    date[e].leftoverDate[1] = h + 24;

                }
                else
                {
                    date[e].leftoverDate[1] = h;
                }
            }
            else if (u == 2)
            {
                date[e].leftoverDate[2] = d;
            }
        }
        // The total is a count of minutes: 1 day, 2 hours and 15 minutes give 1440 + 120 + 15 =
        // 1575.
        date[e].dateInSec= date[e].leftoverDate[2] * 24 * 60 + date[e].leftoverDate[1] * 60 + date[e].leftoverDate[0];
    }

    /// <summary>
    /// Counters are loaded first so that the increment in UpgradeDone starts from the saved values.
    /// </summary>
    public void Deffered(float i, float h, float d, float m, float y)
    {
        LoadCurUpgradeInLine();
        CheckUpgrades(i, h, d, m, y);
    }

}
