using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Small helpers the scene builders use: objects, UI pieces and the scene's calls
/// (a Button's onClick or an EventTrigger entry naming a script's public method and its argument).
/// </summary>
public static class Build
{
    public static GameObject Go(string name, Transform parent = null, bool active = true)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go;
    }

    public static GameObject Ui(string name, Transform parent = null, bool active = true)
    {
        var go = new GameObject(name, typeof(RectTransform));
        if (parent != null) go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go;
    }

    /// <summary>A UI object tagged Panel, so the player's show command reports whether it is open.</summary>
    public static GameObject Panel(string name, Transform parent, bool active = true)
    {
        GameObject go = Ui(name, parent, active);
        go.tag = "Panel";
        return go;
    }

    public static Text Label(string name, Transform parent, string text = "")
    {
        Text t = Ui(name, parent).AddComponent<Text>();
        t.text = text;
        return t;
    }

    public static Image Img(string name, Transform parent, bool active = true) => Ui(name, parent, active).AddComponent<Image>();

    public static Animator Anim(string name, Transform parent, bool active = true) => Ui(name, parent, active).AddComponent<Animator>();

    /// <summary>A button with an image; the call is added by the caller through Click.</summary>
    public static Button Btn(string name, Transform parent, bool active = true)
    {
        GameObject go = Ui(name, parent, active);
        go.AddComponent<Image>();
        return go.AddComponent<Button>();
    }

    public static Button Click(this Button b, UnityEngine.Object target, string method)
    {
        b.onClick.AddPersistent(target, method);
        return b;
    }

    public static Button Click(this Button b, UnityEngine.Object target, string method, UnityEngine.Object argument)
    {
        b.onClick.AddPersistent(target, method, argument);
        return b;
    }

    public static Button Click(this Button b, UnityEngine.Object target, string method, int argument)
    {
        b.onClick.AddPersistent(target, method, argument);
        return b;
    }

    public static Button Click(this Button b, UnityEngine.Object target, string method, string argument)
    {
        b.onClick.AddPersistent(target, method, argument);
        return b;
    }

    /// <summary>The EventTrigger entry for a pointer event of the object.</summary>
    public static UnityEngine.Events.UnityEvent On(GameObject go, EventTriggerType type)
    {
        EventTrigger trigger = go.GetComponent<EventTrigger>() ?? go.AddComponent<EventTrigger>();
        return trigger.Get(type);
    }

    public static Color Rgb(float r, float g, float b, float a = 1f) => new Color(r, g, b, a);
}
