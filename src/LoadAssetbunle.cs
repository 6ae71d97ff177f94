/*
 * Downloads level-map asset bundles into Application.persistentDataPath and builds the current
 * level from them. Each bundle is saved as a file named after lvl ("a", "b" or "c"): Start fetches
 * "a" when it is missing, and AddBundles fetches "b" or "c". GetBundle(true) picks the file from
 * SystemInLevel.instance.numLvl, and CreateMap or Map load the prefab named numLvl + 1, place it
 * under a given parent and then unload the bundle. AddBundles, GetBundle and DownloadBundle all
 * rewrite lvl and url, so the last writer decides which path the next call sees.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Networking;
using System.IO;
using UnityEngine.UI;
public class LoadAssetbunle : MonoBehaviour
{
    public static LoadAssetbunle instance { get; set; }
    GameObject loadScreen;

    /// <summary>
    /// Rotation given to each map instance after parenting, replacing the identity rotation used at
    /// Instantiate.
    /// </summary>
    [HideInInspector]
    public Quaternion q;
    public string url = "https://studio.example/bundle/android/lvlmap";
    public string nameFolder = "bundle";

    private Image fill;
    public Text t;
    /// <summary>
    /// Last value passed to AddBundles; it is 0 until then, which lets DownloadBundle report
    /// progress only for the first bundle.
    /// </summary>
    private byte addedBundle;

    void Start()
    {
        instance = this;
        if (!File.Exists(GetBundle(false)))
        {

            StartCoroutine(DownloadBundle("a"));
        }
    }

    [HideInInspector]
    public bool createBundle2;
    [HideInInspector]
    public bool createBundle3;

    string b1 = "a";
    string b2 = "b";
    string b3 = "c";
    string lvl = "a";
    /// <summary>
    /// Only 2 and 3 change the url; any other value keeps the previous url and lvl. The value is
    /// kept in addedBundle for the progress check in DownloadBundle.
    /// </summary>
    public void AddBundles(byte b)
    {
        if (b == 2)
        {
            url = "https://studio.example/bundle/android/b";
            lvl = b2;
        }
        else if (b == 3)
        {
            url = "https://studio.example/bundle/android/c";
            lvl = b3;
        }

        addedBundle = b;

        Debug.Log("<color=yellow>Begin load add bundle!</color> " + lvl);

        if (!File.Exists(GetBundle(false)))
        {
            StartCoroutine(DownloadBundle(lvl));
        }
    }
    string PathToDisc()
    {
        return Application.persistentDataPath;

    }

    public string GetBundle(bool need)
    {
        // Without need, or when no SystemInLevel exists, the current lvl is kept. With it, numLvl
        // 14 gives level 15, which falls in 11 to 20 and selects b2, so the path ends in "b".
        if(SystemInLevel.instance && need)
        {
            if (SystemInLevel.instance.numLvl + 1 <= 10)
            {
                lvl = b1;
            }
            else if (SystemInLevel.instance.numLvl + 1 <= 20 && SystemInLevel.instance.numLvl + 1 > 10)
            {
                lvl = b2;
            }
            else if (SystemInLevel.instance.numLvl + 1 > 20)
            {
                lvl = b3;
            }
        }
        
        print(lvl + " folder bundle");

        return Path.Combine(Application.persistentDataPath, lvl);
    }

    IEnumerator DownloadBundle(string b)
    {
        GameLoader.instance.Progress(0);
        GameLoader.instance.ScreenForLoad(true);
        using UnityWebRequest web = UnityWebRequest.Get(url);
        web.Send();
        while (!web.isDone)
        {
            // Scaled so that 90% of the download already reads as full: a downloadProgress of 0.45
            // becomes 0.5.
            float progress = web.downloadProgress/0.9f;
            if(addedBundle != 2 && addedBundle != 3)
            {
                GameLoader.instance.Progress(progress);
            }
            
            yield return null;
        }
        // lvl is set again here because AddBundles may have changed it while the download was
        // running. A failed download writes nothing, so the next start asks again.
        lvl = b;
        if (web.error == null) File.WriteAllBytes(GetBundle(false), web.downloadHandler.data);
        GameLoader.instance.ScreenForLoad(false);
    }
    public void CreateMap(Transform pos)
    {
        // Synchronous path; Map does the same work without blocking the frame.
        AssetBundle bundle = AssetBundle.LoadFromFile(GetBundle(true));
        if (bundle == null)
        {
            return;
        }
        GameObject lvl = Instantiate(bundle.LoadAsset((SystemInLevel.instance.numLvl + 1).ToString()), pos.position, Quaternion.identity) as GameObject;
        lvl.transform.parent = pos;
        lvl.transform.rotation = q;
        lvl.transform.localScale = new Vector3(1, 1, 1);
        // Set only after the map is placed; a missing bundle file returns early and leaves it
        // unset.
        GameLoader.instance.loadScene = true;
        StartCoroutine(UnloadBundle(bundle));

    }

    public void Map(Transform pos)
    {
        StartCoroutine(CreateMapAsync(pos));
    }

    IEnumerator CreateMapAsync(Transform pos)
    {
       AssetBundleCreateRequest bundle = AssetBundle.LoadFromFileAsync(GetBundle(true));

            yield return bundle;

        AssetBundle bundleLoad = bundle.assetBundle;
        if (bundleLoad == null)
        {
            yield break;
        }

       AssetBundleRequest assetLoad = bundleLoad.LoadAssetAsync<GameObject>((SystemInLevel.instance.numLvl + 1).ToString());
        yield return assetLoad;
        GameObject prefab = assetLoad.asset as GameObject;
        GameObject lvl = Instantiate(prefab, pos.position, Quaternion.identity);
        lvl.transform.parent = pos;
        lvl.transform.rotation = q;
        lvl.transform.localScale = new Vector3(1, 1, 1);
        GameLoader.instance.loadScene = true;
        Debug.Log("<color=green>Was create ground!</color>");

          StartCoroutine(UnloadBundle(bundleLoad));
    }

    IEnumerator UnloadBundle(AssetBundle b)
    {
        // Unload(false) runs a frame or more later and frees the bundle's file data, while objects
        // already loaded from it, such as the new map, stay alive.
        yield return new WaitForSeconds(0.001f);
        b.Unload(false);
    }
}
