// The engine player's part, for example/ and the tests: the world, the first scene (which holds the start-up
// object), frames at 30 a second, and the commands wait / tap / drag / key / show.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;

public class GameHost
{
    public const int FramesPerSecond = 30;
    /// <summary>The first scene: a prefab holding the start-up object (CoreEngine) and the loading layer.</summary>
    public const string FirstScene = "Levels/Main";

    readonly TextWriter output;

    public GameHost(TextWriter output)
    {
        this.output = output;
    }

    /// <summary>A new world with the first scene in it, saving under dataPath (when given).</summary>
    public void Boot(string dataPath = null)
    {
        EngineHost.Reset();
        ForgetLastWorld();
        if (dataPath != null)
            EngineHost.PersistentDataPath = dataPath;
        GameObject scene = Resources.Load<GameObject>(FirstScene);
        if (scene == null)
            throw new FileNotFoundException("No first scene at Resources/" + FirstScene + ".json");
        GameObject main = UnityEngine.Object.Instantiate(scene);
        main.name = scene.name;
    }

    // A new world in the same process (the tests) starts as a new process would: the data tree unread, no
    // listeners on the game's static events (they all belonged to the objects of the last world), and no lazy
    // singleton holding the last world's data (the daily quests, the rate-me counters).
    public static void ForgetLastWorld()
    {
        CurrentGameState.Reset();
        foreach (Type t in new[] { typeof(QuestController), typeof(RateMeController) })
            t.GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        foreach (Type t in typeof(CoreEngine).Assembly.GetTypes())
        {
            if (t.ContainsGenericParameters)
                continue;
            foreach (EventInfo e in t.GetEvents(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                FieldInfo f = t.GetField(e.Name, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (f != null)
                    f.SetValue(null, null);
            }
        }
    }

    /// <summary>Runs one command line; unknown commands and missing objects are reported on the output.</summary>
    public void Run(string line)
    {
        string[] words = line.Trim().Split((char[])null, 2, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
            return;
        string rest = words.Length > 1 ? words[1].Trim() : "";
        switch (words[0])
        {
            case "wait":
                float seconds;
                if (float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
                    Wait(seconds);
                else
                    output.WriteLine("wait: not a number of seconds: " + rest);
                break;
            case "tap":
                Tap(rest);
                break;
            case "drag":
                string[] ends = rest.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (ends.Length == 2)
                    Drag(ends[0], ends[1]);
                else
                    output.WriteLine("drag: give FROM and TO");
                break;
            case "key":
                Key(rest);
                break;
            case "show":
                foreach (string l in Show())
                    output.WriteLine(l);
                break;
            default:
                output.WriteLine("unknown command: " + words[0]);
                break;
        }
    }

    /// <summary>Runs the given game time in frames of 1/30 s.</summary>
    public void Wait(float seconds)
    {
        int frames = Math.Max(1, (int)Math.Round(seconds * FramesPerSecond));
        for (int i = 0; i < frames; i++)
            EngineHost.RunFrame(1f / FramesPerSecond);
    }

    /// <summary>Presses and releases the object at the path, then runs a frame.</summary>
    public bool Tap(string path)
    {
        GameObject go = Find(path);
        bool done = go != null && UIInputHost.Tap(go);
        if (go != null && !done)
            output.WriteLine("tap: cannot touch " + path);
        EngineHost.RunFrame(1f / FramesPerSecond);
        return done;
    }

    /// <summary>Drags the object at one path onto the object at the other, then runs a frame.</summary>
    public bool Drag(string from, string to)
    {
        GameObject a = Find(from), b = Find(to);
        bool done = a != null && b != null && UIInputHost.Drag(a, b);
        if (a != null && b != null && !done)
            output.WriteLine("drag: cannot touch " + from);
        EngineHost.RunFrame(1f / FramesPerSecond);
        return done;
    }

    /// <summary>Holds the key (Escape is the Android back button) for one frame.</summary>
    public void Key(string name)
    {
        KeyCode key;
        if (!Enum.TryParse(name, true, out key))
        {
            output.WriteLine("key: no key " + name);
            return;
        }
        EngineHost.SetKey(key);
        EngineHost.RunFrame(1f / FramesPerSecond);
    }

    /// <summary>Each active label, in scene order, as: PATH = "text" (PATH as Find takes it).</summary>
    public List<string> Show()
    {
        var lines = new List<string>();
        foreach (GameObject root in EngineHost.Roots)
            Show(root.transform, root.name, lines);
        return lines;
    }

    static void Show(Transform t, string path, List<string> lines)
    {
        if (!t.gameObject.activeInHierarchy)
            return;
        UILabel label = t.GetComponent<UILabel>();
        if (label != null && label.enabled)
            lines.Add(path + " = \"" + (label.text ?? "").Replace("\n", "\\n") + "\"");
        for (int i = 0; i < t.childCount; i++)
        {
            Transform c = t.GetChild(i);
            Show(c, path + "/" + Step(c), lines);
        }
    }

    /// <summary>Quits like the player does: OnApplicationQuit everywhere, so the save is written.</summary>
    public void Quit()
    {
        EngineHost.Quit();
    }

    // A path step is the object's name; a later sibling of the same name is "name#2", "name#3"... (the copies
    // of a template).
    static string Step(Transform c)
    {
        int n = 1;
        for (int i = 0; c.parent != null && c.parent.GetChild(i) != c; i++)
            if (c.parent.GetChild(i).name == c.name)
                n++;
        return n == 1 ? c.name : c.name + "#" + n;
    }

    GameObject Find(string path)
    {
        string[] steps = path.Split('/');
        GameObject go = null;
        foreach (GameObject root in EngineHost.Roots)
        {
            Transform t = root.name == steps[0] ? root.transform : null;
            for (int i = 1; i < steps.Length && t != null; i++)
            {
                Transform next = null;
                for (int j = 0; j < t.childCount && next == null; j++)
                    if (Step(t.GetChild(j)) == steps[i])
                        next = t.GetChild(j);
                t = next;
            }
            if (t != null)
            {
                go = t.gameObject;
                break;
            }
        }
        if (go == null)
            output.WriteLine("no object " + path);
        return go;
    }
}
