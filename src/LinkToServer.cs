/*
 * Fetches the current year, month, day, hour and minute from a remote time service as five text
 * responses, parses each as a float and passes them to CheckUpgrade.instance.Deffered. The result
 * sets shared UI state: on failure the upgrade button turns gray and an alert panel appears, and
 * on success both panels are hidden and the button is white. The PlayerPrefs key "internet"
 * records that a failure was already reported, so alertPanel appears once per unbroken run of
 * failures, while panelAlert is shown on every failure.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Networking;

public class LinkToServer : MonoBehaviour
{
    public GameObject alertPanel;
    /// <summary>
    /// Static handle assigned in Start; it stays null until this object's Start has run.
    /// </summary>
    public static LinkToServer instance { get; set; }

    public Image btnUpgr;

    public bool internet;

    /// <summary>
    /// Last parsed values: i is the minute, h the hour, d the day, m the month and y the year, each
    /// read from the matching response text.
    /// </summary>
    private float i; private float h; private float d; private float m; private float y;
    private bool done;
    public GameObject panelAlert;
    void Start()
    {
        instance = this;
        StartCoroutine(GetTime());
    }

    public IEnumerator GetTime()
    {
        // Cleared first, so any read during the wait reports no connection until all five
        // responses succeed.
        internet = false;
        using WWW year = new WWW("https://studio.example/timeServer/year.php");
        using WWW month = new WWW("https://studio.example/timeServer/month.php");
        using WWW day = new WWW("https://studio.example/timeServer/day.php");
        using WWW hour = new WWW("https://studio.example/timeServer/hour.php");
        using WWW minut = new WWW("https://studio.example/timeServer/minut.php");
        // All five requests start when constructed; these yields wait on each in turn, so the
        // coroutine resumes only after the slowest one finishes.
        yield return year;
        yield return month;
        yield return day;
        yield return hour;
        yield return minut;
        if (year.error != null || month.error != null || day.error != null || hour.error != null || minut.error != null)
        {
            // GetInt returns 0 for a missing key, so the very first failure also shows alertPanel;
            // after that the stored 1 suppresses it until a successful fetch stores 0 again.
            if (PlayerPrefs.GetInt("internet") == 0)
            {
                PlayerPrefs.SetInt("internet", 1);
                alertPanel.SetActive(true);
            }
            internet = false;
            DisabledFunction(true);
            panelAlert.SetActive(true);
        }
        else
        {
            i = float.Parse(minut.text);
            h = float.Parse(hour.text);
            d = float.Parse(day.text);
            m = float.Parse(month.text);
            y = float.Parse(year.text);
            PlayerPrefs.SetInt("internet", 0);
            print("year:" + y + "/ month:" + m + "/ day:" + d + "/ hour:" + h + "/ minut:" + i);
            CheckUpgrade.instance.Deffered(i, h, d, m, y);
            alertPanel.SetActive(false);
            internet = true;
            panelAlert.SetActive(false);
            DisabledFunction(false);
        }
    }

    public void OffAlert()
    {
        alertPanel.SetActive(false);
    }

    void DisabledFunction(bool dis)
    {
        if (dis)
        {
            btnUpgr.color = Color.gray;
        }
        else
        {
            btnUpgr.color = Color.white;
        }

    }


    /// <summary>
    /// Same fetch as GetTime(), but on success it also calls cart.Begin after the time has gone to
    /// CheckUpgrade; on failure the cart is never started.
    /// </summary>
    public IEnumerator GetTime(CartUpgrade cart)
    {
        internet = false;
        using WWW year = new WWW("https://studio.example/timeServer/year.php");
        using WWW month = new WWW("https://studio.example/timeServer/month.php");
        using WWW day = new WWW("https://studio.example/timeServer/day.php");
        using WWW hour = new WWW("https://studio.example/timeServer/hour.php");
        using WWW minut = new WWW("https://studio.example/timeServer/minut.php");
        yield return year;
        yield return month;
        yield return day;
        yield return hour;
        yield return minut;
        if (year.error != null || month.error != null || day.error != null || hour.error != null || minut.error != null)
        {
            if (PlayerPrefs.GetInt("internet") == 0)
            {
                PlayerPrefs.SetInt("internet", 1);
                alertPanel.SetActive(true);
            }
            panelAlert.SetActive(true);
            internet = false;
            DisabledFunction(true);
        }
        else
        {
            i = float.Parse(minut.text);
            h = float.Parse(hour.text);
            d = float.Parse(day.text);
            m = float.Parse(month.text);
            y = float.Parse(year.text);
            PlayerPrefs.SetInt("internet", 0);
            print("year:" + y + "/ month:" + m + "/ day:" + d + "/ hour:" + h + "/ minut:" + i);
            CheckUpgrade.instance.Deffered(i, h, d, m, y);
            alertPanel.SetActive(false);
            internet = true;
            panelAlert.SetActive(false);
            DisabledFunction(false);

            cart.Begin();
        }
    }
}
