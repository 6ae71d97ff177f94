/*
 * Loads a JSON language file from StreamingAssets into a Lang object and copies its allMenu
 * strings onto the main menu's text fields. The file comes from the stored "Lang" preference, or
 * from the device language when none is stored. Awake loads it so that Start can fill the menu.
 * ChoseLang stores a new choice, reloads and refills the menu behind a loading screen.
 */
using UnityEngine;
using System.IO;
using System.Collections;
public class Lang
{
    public string lang;
    public string info;

    public string[] allMenu = new string[6];
}

public class Localization : MonoBehaviour
{
    string json;
    public static Localization instance { get; set; }

    public GameObject sheetChoseLang;

    [Header("Main Menu")]
    public MainMenu mainMenu;
  
    public Lang lang = new Lang();

    void Awake()
    {
        instance = this;
        LangLoad();
    }

    

    void Start()
    {
        CheckLangMenu();
    }

    void LangLoad()
    {
        string path = Path.Combine(Application.streamingAssetsPath, Language());
        using WWW www = new WWW(path);
        // Spins until the read completes, so lang is filled before this method returns.
        while (!www.isDone) { }
        json = www.text;
        lang = JsonUtility.FromJson<Lang>(json);
    }

    string Language()
    {
        string lang = "Languages/eng.json";
        // With no stored choice, Ukrainian, Russian or Belarusian devices get ru and all others
        // get eng; a stored value other than "eng" or "ru" also falls back to eng.
        if (!PlayerPrefs.HasKey("Lang"))
        {
            if (Application.systemLanguage== SystemLanguage.Ukrainian || Application.systemLanguage == SystemLanguage.Russian || Application.systemLanguage == SystemLanguage.Belarusian)
            {
                lang = "Languages/ru.json";
            }
            else
            {
                lang = "Languages/eng.json";
            }
        }else if (PlayerPrefs.GetString("Lang") == "eng")
        {
            lang = "Languages/eng.json";
        }else if(PlayerPrefs.GetString("Lang") == "ru")
        {
            lang = "Languages/ru.json";
        }

        return lang;
    }


    public void OpenSheetLanguage(int n)
    {
        if (n == 0)
        {
            sheetChoseLang.SetActive(true);
        }else if(n == 1)
        {
            sheetChoseLang.SetActive(false);
        }
    }


    public void ChoseLang(int n)
    {
        GameMenu.instance.loadScreen.SetActive(true);
        if (n == 0)
        {
            PlayerPrefs.SetString("Lang", "eng");
        }
        else if(n == 1)
        {
            PlayerPrefs.SetString("Lang", "ru");
        }
        LangLoad();
        CheckLangMenu();
        StartCoroutine(Load());
    }

    IEnumerator Load()
    {
        // The loading screen stays up for a fixed 10 seconds, however fast the reload finished.
        yield return new WaitForSeconds(10);
        GameMenu.instance.loadScreen.SetActive(false);
    }
    public void CheckLangMenu()
    {
        // The loop runs over allMenu, so mainMenu.menu needs at least as many entries as the
        // loaded array.
        for (int i = 0; i < lang.allMenu.Length; i++)
        {
            mainMenu.menu[i].text = lang.allMenu[i];
        }       
    }

    
}
