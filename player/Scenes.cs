using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

/// <summary>
/// The scene registry: Hub, MainMenu, MainMenuTut and Level01..Level30, each built in code the way
/// the Unity scene holds it.
/// </summary>
public static class Scenes
{
    /// <summary>Every sound the scripts play by name; the two music tracks loop.</summary>
    public static readonly string[] SoundNames =
    {
        "M1", "Back", "Click", "Click1", "Click2", "Coin", "CoinUp", "Start", "Victory", "Defeat", "Remove",
        "UpgrMenu", "Upgr", "BtnUpgrade", "ClickBattle", "Build", "PreDrope", "Drop", "Explosion", "Des",
        "ExplCreeps", "Brain", "Impuls", "Mg", "Volcano", "Drone1", "Drone2", "Cannon", "Shotgun", "Art",
        "Imp", "Shock", "HpBoost", "LaserBoost", "EnergyBoost", "Wave", "Roach", "Bul", "Dragon", "Zerg", "Larva"
    };

    public static void RegisterAll()
    {
        Engine.RegisterScene("Hub", Hub);
        Engine.RegisterScene("MainMenu", () => Menu.Create(false));
        Engine.RegisterScene("MainMenuTut", () => Menu.Create(true));
        for (int i = 1; i <= 30; i++)
        {
            int number = i;
            Engine.RegisterScene(LevelName(number), () => Level.Create(number));
        }
    }

    public static string LevelName(int number) => "Level" + number.ToString("00");

    /// <summary>
    /// The start scene: first the object kept across scenes (AudioManager with its sounds, GameLoader
    /// with its loading screen at child path 0/0/1/0), then HubData, which routes the player.
    /// </summary>
    static void Hub()
    {
        GameObject keeper = Build.Go("AudioManager");
        AudioManager audio = keeper.AddComponent<AudioManager>();
        audio.sound = SoundNames.Select(n => new Sound
        {
            name = n, clip = new AudioClip(n, n == "M1" || n == "Back" ? 120f : 1f), volume = 1f, pitch = 1f, loop = n == "M1" || n == "Back"
        }).ToArray();
        keeper.AddComponent<GameLoader>();
        GameObject screen = Build.Ui("LoadingScreen", keeper.transform);
        GameObject panel = Build.Panel("Loading", screen.transform, false);
        Build.Label("Title", panel.transform, "LOADING");
        GameObject bar = Build.Ui("Bar", panel.transform);
        Image fill = Build.Img("Fill", bar.transform);
        fill.fillAmount = 0f;
        Progress progress = screen.AddComponent<Progress>();
        progress.load = panel;
        progress.fill = fill;

        Camera(Vector3.zero, Quaternion.identity);
        Build.Go("Hub").AddComponent<HubData>();
    }

    public static Camera Camera(Vector3 position, Quaternion rotation)
    {
        GameObject go = Build.Go("Main Camera");
        go.tag = "MainCamera";
        go.transform.position = position;
        go.transform.rotation = rotation;
        return go.AddComponent<Camera>();
    }
}
