using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;

/// <summary>
/// Plays the engine's part: starts at Hub, runs frames, and turns typed commands into taps, keys,
/// drags, focus changes and the show report.
/// </summary>
public static class Host
{
    /// <summary>A fresh engine with every scene registered, at scene Hub.</summary>
    public static void Start()
    {
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Engine.Reset();
        Scenes.RegisterAll();
        Engine.LoadScene("Hub");
    }

    /// <summary>Runs one command; false when the player should stop.</summary>
    public static bool Execute(string line)
    {
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#")) return true;
        switch (words[0])
        {
            case "click":
                if (words.Length >= 4) Click(words[1], Number(words[2]), Number(words[3]));
                else if (words.Length >= 2) Click(words[1]);
                break;
            case "key":
                if (words.Length >= 2 && Enum.TryParse(words[1], true, out KeyCode key)) { Engine.PressKey(key); Engine.Frame(); }
                else Console.WriteLine("Unknown key: " + line);
                break;
            case "drag":
                if (words.Length >= 3) Drag(Number(words[1]), Number(words[2]));
                break;
            case "wait":
                if (words.Length >= 2) Engine.Run(Number(words[1]));
                break;
            case "focus":
                Engine.Broadcast("OnApplicationFocus", words.Length >= 2 && words[1] == "on");
                break;
            case "show":
                Console.Write(Show());
                break;
            case "quit":
                return false;
            default:
                Console.WriteLine("Unknown command: " + line);
                break;
        }
        return !Engine.QuitRequested;
    }

    static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    static string PathOf(Transform t) => t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;

    /// <summary>The active object that a tap on name (or a path ending in names) would reach.</summary>
    public static GameObject Find(string name)
    {
        string[] path = name.Split('/');
        return Engine.Objects.FirstOrDefault(go => go && go.activeInHierarchy && Engine.PathMatches(go.transform, path) && Tappable(go));
    }

    static bool Tappable(GameObject go)
    {
        Graphic g = go.GetComponent<Graphic>();
        if (g != null && !g.raycastTarget) return false;
        Button b = go.GetComponent<Button>();
        if (b != null) return b.enabled && b.interactable;
        return go.GetComponent<EventTrigger>() != null;
    }

    /// <summary>A tap, delivered in one frame: the pointer enters, goes down, comes up, clicks and leaves.</summary>
    public static bool Click(string name, float? x = null, float? y = null)
    {
        if (x.HasValue) Engine.SetPointer(x.Value, y.Value);
        GameObject go = Find(name);
        if (go == null)
        {
            Console.WriteLine("No active button named " + name);
            return false;
        }
        Engine.Tap(() =>
        {
            EventTrigger trigger = go.GetComponent<EventTrigger>();
            trigger?.Send(EventTriggerType.PointerEnter);
            trigger?.Send(EventTriggerType.PointerDown);
            trigger?.Send(EventTriggerType.PointerUp);
            trigger?.Send(EventTriggerType.PointerClick);
            Button b = go.GetComponent<Button>();
            if (b != null && b.enabled && b.interactable) b.onClick.Invoke();
            trigger?.Send(EventTriggerType.PointerExit);
        });
        Engine.Frame();
        return true;
    }

    /// <summary>A drag by (dx, dy) in one frame: the drag handlers and the begin- and end-drag entries of active objects.</summary>
    public static void Drag(float dx, float dy)
    {
        var data = new PointerEventData { delta = new Vector2(dx, dy) };
        Engine.Tap(() =>
        {
            foreach (IBeginDragHandler h in Engine.FindAll<IBeginDragHandler>().ToArray()) h.OnBeginDrag(data);
            foreach (IDragHandler h in Engine.FindAll<IDragHandler>().ToArray()) h.OnDrag(data);
            EventTrigger[] triggers = Engine.FindAll<EventTrigger>().Where(t => t.Has(EventTriggerType.BeginDrag)).ToArray();
            foreach (EventTrigger t in triggers) t.Send(EventTriggerType.BeginDrag);
            foreach (EventTrigger t in triggers) t.Send(EventTriggerType.EndDrag);
        });
        Engine.Frame();
    }

    /// <summary>The active scene's visible texts, the panels' animator states and the open panels.</summary>
    public static string Show()
    {
        var text = new StringBuilder();
        text.AppendLine("scene " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        foreach (GameObject go in Engine.Objects.Where(o => o && o.activeInHierarchy).ToArray())
        {
            Text label = go.GetComponent<Text>();
            if (label != null && label.enabled && label.text != "") text.AppendLine($"text {PathOf(go.transform)}: {label.text}");
            Animator anim = go.GetComponent<Animator>();
            if (anim != null)
            {
                List<string> on = anim.Bools.Where(p => p.Value).Select(p => p.Key).ToList();
                on.AddRange(anim.triggers.Distinct().Select(t => t + "!"));
                if (on.Count > 0) text.AppendLine($"panel {PathOf(go.transform)}: {string.Join(" ", on)}");
            }
            if (go.tag == "Panel") text.AppendLine("open " + PathOf(go.transform));
        }
        return text.ToString();
    }
}
