using UnityEngine;

/// <summary>
/// Routes the player on launch: only a stored "TutorialEnd" of exactly "yes" opens MainMenu; a missing
/// key or any other value opens MainMenuTut.
/// </summary>
public class HubData : MonoBehaviour
{
    void Start()
    {
        if (PlayerPrefs.HasKey("TutorialEnd"))
        {
            if (PlayerPrefs.GetString("TutorialEnd") == "yes")
            {
                Application.LoadLevel("MainMenu");
            }
            else
            {
                Application.LoadLevel("MainMenuTut");
            }
        }
        else
        {
            Application.LoadLevel("MainMenuTut");
        }
    }
}
