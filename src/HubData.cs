using UnityEngine;

/// <summary>
/// Routes the player on launch: only a stored "tutEnd" of exactly "yes" opens MainMenu; a missing
/// key or any other value opens MainMenuTut.
/// </summary>
public class HubData : MonoBehaviour
{
    void Start()
    {
        if (PlayerPrefs.HasKey("tutEnd"))
        {
            if (PlayerPrefs.GetString("tutEnd") == "yes")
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
