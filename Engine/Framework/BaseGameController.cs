using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game-wide controller object: it keeps the running timers (advancing them on the engine's
/// frames) and the cameras' saved zoom states.
/// </summary>
public partial class BaseGameController : MonoBehaviour
{
    static BaseGameController instance;
    readonly List<Timer> timers = new List<Timer>();

    public static BaseGameController Instance
    {
        get
        {
            if (instance == null)
                instance = new GameObject("BaseGameController").AddComponent<BaseGameController>();
            return instance;
        }
    }

    /// <summary>The running timer with this name (the last one started), or null.</summary>
    public Timer GetTimer(string name)
    {
        return timers.FindLast(t => t.Name == name);
    }

    internal void AddTimer(Timer t) { timers.Add(t); }

    internal void RemoveTimer(Timer t) { timers.Remove(t); }

    void Update()
    {
        foreach (var t in timers.ToArray())
            t.Advance();
    }
}
