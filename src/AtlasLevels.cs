using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
/// <summary>
/// В меню подправляю спрайты для перехода по уровням
/// </summary>
public class AtlasLevels : MonoBehaviour
{
    void Start()
    {
        // Invoke finds the method by name, so renaming LoadSprite breaks this without a compile
        // error.
        Invoke("LoadSprite",0.3f);
    }
    void LoadSprite()
    {
        LoadAssetbunle.instance.Map(transform);
    }
}
