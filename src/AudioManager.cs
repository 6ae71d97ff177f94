/*
 * Keeps one persistent AudioManager that plays clips from the sound array by name, giving each
 * clip its own AudioSource in Awake. Most play methods return early when PlayerPrefs "sound" is
 * "no", and several also return after GameMenu reports a defeat. Weapon sounds each pair a bool
 * flag with a coroutine that clears the flag after a short wait, so repeated calls inside that
 * window are dropped.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Музыкальный менеджер
/// </summary>
public class AudioManager : MonoBehaviour
{
    public static AudioManager instance { get; set; }
    public Sound[] sound;

    private bool mg;
    private bool drone;
    private bool cn;
    private bool vl;
    public bool game;

    void Awake()
    {
        // The first instance survives scene loads, and any later copy destroys its own GameObject.
        if (instance == null)
        {
            instance = this;

            DontDestroyOnLoad(gameObject);
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
        // Every Sound gets its own AudioSource here, copying clip, volume, pitch and loop from the
        // inspector entry, so every play or stop call depends on Awake having run.
        foreach (Sound s in sound)
        {
            s.source = gameObject.AddComponent<AudioSource>();
            s.source.clip = s.clip;
            s.source.volume = s.volume;
            s.source.pitch = s.pitch;
            s.source.loop = s.loop;
        }
    }

    void Update()
    {
        // Each Space key press goes through DroneSound and is subject to its 0.13 s lock.
        if(Input.GetKeyDown(KeyCode.Space))
        {
            DroneSound();
        }
    }

    /// <summary>
    /// Включить в выбранной позиции в строке имен
    /// </summary>
    public void Play(string name)
    {
        if (GameMenu.instance.defeat)
            return;
        if (PlayerPrefs.GetString("sound") == "no")
        {
            return;
        }
        // Array.Find returns the first Sound with that name, or null, so an unknown name plays
        // nothing.
        Sound s = System.Array.Find(sound, sd => sd.name == name);
        if(s != null)
        {
            // A sound that is already playing is left alone, except Click1, Build and Drop, which
            // restart from the beginning on every call.
            if (!s.source.isPlaying)
            {
                s.source.Play();
            }
            else if (name == "Click1" || name == "Build" || name == "Drop")
                s.source.Play();
        }
    }
    /// <summary>
    /// Unlike Play, this has no defeat check, so it can still sound after a defeat.
    /// </summary>
    public void ForDefV(string name)
    {
        if (PlayerPrefs.GetString("sound") == "no")
        {
            return;
        }
        Sound s = System.Array.Find(sound, sd => sd.name == name);
        if(s != null)
        {
            if (!s.source.isPlaying)
            {
                s.source.Play();
            }
        }
    }
    public void PlayMoney(string name)
    {
        if (PlayerPrefs.GetString("sound") == "no")
        {
            return;
        }
        Sound s = System.Array.Find(sound, sd => sd.name == name);
        if(s != null)
        {
            if (!s.source.isPlaying)
            {
                s.source.Play();
            }
        }
    }
    /// <summary>
    /// Calls Play without an isPlaying check, so a star sound restarts on every call.
    /// </summary>
    public void PlayStar(string name)
    {
        if (PlayerPrefs.GetString("sound") == "no")
        {
            return;
        }
        Sound s = System.Array.Find(sound, sd => sd.name == name);
        if(s != null)
        {
            s.source.Play();
        }
    }
    /// <summary>
    /// Вкючить определенный звук (Стек не используется)
    /// </summary>
    public void Play()
    {
        // Plays "Back" without checking the sound setting or defeat.
        Sound s = System.Array.Find(sound, sd => sd.name == "Back");
        if(s != null)
        {
            if (!s.source.isPlaying)
            {
                s.source.Play();
            }
        }
    }
    /// <summary>
    /// Выключить в выбранной позиции в строке имен
    /// </summary>
    public void Stop(string name)
    {
        Sound s = System.Array.Find(sound, sd => sd.name == name);
        if(s != null)
        {
                s.source.Stop();
        }
    }

    #region WeaponSound
    /// <summary>
    /// One cached 0.05 s wait, shared by StopMg and StopVolcano.
    /// </summary>
    private WaitForSeconds wMg = new WaitForSeconds(0.05f);
    public void MgSound()
    {
        if (GameMenu.instance.defeat)
            return;
        if (PlayerPrefs.GetString("sound") == "no")
        {
            return;
        }
        // While mg is true, further calls are ignored. At 60 fps, with a frame of about 0.017 s, a
        // call made every frame plays the clip only about once every three or four frames.
        if (!mg)
        {
            mg = true;
            Sound s = System.Array.Find(sound, sd => sd.name == "Mg");
            if (s != null)
            {
                s.source.Play();   
            }
            StartCoroutine(StopMg());
        }
    }
    private IEnumerator StopMg()
    {
        yield return wMg;
        mg = false;
    }
    public void Volcano()
    {
        if (GameMenu.instance.defeat)
            return;
        if (PlayerPrefs.GetString("sound") == "no")
        {
            return;
        }
        if (!vl)
        {
            vl = true;
            Sound s = System.Array.Find(sound, sd => sd.name == "Volcano");
            if (s != null)
            {
                s.source.Play();
            }
            StartCoroutine(StopVolcano());
        }
    }
    private IEnumerator StopVolcano()
    {
        yield return wMg;
        vl = false;
    }

    public void DroneSound()
    {
        if (GameMenu.instance.defeat)
            return;
        if (PlayerPrefs.GetString("sound") == "no")
        {
            return;
        }
        // Unlike the other weapon sounds, the clip is played inside the coroutine, on its first
        // step.
        if (!drone)
        {
            drone = true;
            StartCoroutine(StopDrone());
        }
    }

    /// <summary>
    /// One cached 0.13 s lock, shared by the drone and cannon coroutines.
    /// </summary>
    private WaitForSeconds wCn = new WaitForSeconds(0.13f);
    private IEnumerator StopDrone()
    {
        Sound s = System.Array.Find(sound, sd => sd.name == "Drone1");
        if (s != null)
        {
            s.source.Play();
        }
        yield return wCn;
        drone = false;
    }

    public void Cannon()
    {
        if (GameMenu.instance.defeat)
            return;
        if (PlayerPrefs.GetString("sound") == "no")
        {
            return;
        }
        if (!cn)
        {
            cn = true;
            Sound s = System.Array.Find(sound, sd => sd.name == "Cannon");
            if (s != null)
            {
                s.source.Play();
            }
            StartCoroutine(StopCn());
        }
    }
    private IEnumerator StopCn()
    {
        yield return wCn;
        cn = false;
    }

    #endregion
}
