/*
 * Shows a loading panel while a scene loads asynchronously, fills an Image with the load progress,
 * then hides the panel and may resume the "M1" music. One instance is kept in the static instance
 * property. Each Load coroutine stops "M1", reveals the panel and restarts an End coroutine every
 * frame until the load is done. End() waits for loadScene to become true, while End(true) waits
 * seven seconds. The menu flag chooses which End the first Load uses.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GameLoader : MonoBehaviour
{
    private AsyncOperation async;
    public GameObject screen; //вся панель
    private Image fill;       //шкала загрузки
    public bool loadScene;
    public bool menu;

    public static GameLoader instance { get; set; }
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;

        }
        else if (instance != this)
        {
            // A second GameLoader destroys its own object, but Destroy is deferred, so the child
            // lookups below still run on it this frame.
            Destroy(gameObject);
        }
        screen = gameObject.transform.GetChild(0).gameObject;
        // The fill bar is the first child of the second child of the panel's first child, so
        // changing the hierarchy breaks this lookup.
        fill = screen.transform.GetChild(0).GetChild(1).GetChild(0).GetComponent<Image>();
    }

    //вкл выкл панельки для загрузки
    public void ScreenForLoad(bool a)
    {
        if (a)
        {
            screen.transform.GetChild(0).gameObject.SetActive(true);
          
        }
        else
        {
            screen.transform.GetChild(0).gameObject.SetActive(false);
        }
    }

    //степень заполнения 
    public void Progress(float p)
    {
        fill.fillAmount = p;
    }

    //последовательность функций для загрузки и отображения панельки
    public IEnumerator Load(string id)
    {
        Progress(0);
        // Cleared so that End() waits for the new scene instead of finishing at once.
        loadScene = false;
        AudioManager.instance.Stop("M1");
        screen.transform.GetChild(0).gameObject.SetActive(true);
        async = SceneManager.LoadSceneAsync(id);
        while (!async.isDone)
        {
            // Dividing by 0.9 scales Unity's progress toward 1; for example, 0.45 gives a fill of
            // 0.5.
            float progress = async.progress / 0.9f;
            Progress(progress);
            yield return null;
            // Each frame of loading restarts the one End coroutine, so only the newest load's End
            // waits to hide the panel.
            StopAllCoroutines();
            if (!menu)
            {
                StartCoroutine(End());
            }
            else
            {
                StartCoroutine(End(true));
            }
        }
        
    }
    IEnumerator End()
    {
        // Until loadScene is set true, the panel stays visible.
        while (!loadScene)
        {
            yield return null;
        }
        // A missing "music" key reads as an empty string, so music plays unless the key is stored
        // as "no" or AudioManager.game is false.
        if (PlayerPrefs.GetString("music") != "no" && AudioManager.instance.game)
        {
            AudioManager.instance.Play("M1");
        }

        screen.transform.GetChild(0).gameObject.SetActive(false);
    }

    public IEnumerator Load(string id, bool b)
    {
        Progress(0);
        loadScene = false;
        AudioManager.instance.Stop("M1");
        screen.transform.GetChild(0).gameObject.SetActive(true);
        async = SceneManager.LoadSceneAsync(id);
        while (!async.isDone)
        {
            float progress = async.progress / 0.9f;
            Progress(progress);
            Debug.Log( "<color=yellow>Load menu start</color> " + progress);
            yield return null;
            StopAllCoroutines();
                // This overload always uses the timed End, whatever menu is set to.
                StartCoroutine(End(true));
            
        }

    }
    IEnumerator End(bool b)
    {
        Debug.Log("<color=yellow>Load menu end</color>");
        // The menu path does not wait for loadScene: the panel hides and music resumes a fixed 7
        // seconds after the load's last frame.
        yield return new WaitForSeconds(7f);
        if (PlayerPrefs.GetString("music") != "no" && AudioManager.instance.game)
        {
            AudioManager.instance.Play("M1");
        }

        screen.transform.GetChild(0).gameObject.SetActive(false);
    }
}
