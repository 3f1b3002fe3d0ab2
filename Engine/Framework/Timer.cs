using System;
using UnityEngine;

/// <summary>
/// A named countdown on real (unscaled) time. Started timers are kept by BaseGameController,
/// which advances them every frame and finds them by name; OnTick comes every TickInterval
/// milliseconds, OnTimerFinished when the time is up.
/// </summary>
public class Timer
{
    public readonly string Name;
    public readonly float Duration;
    public bool DontSave;
    public int TickInterval = 1000;
    public event Action<Timer> OnTick;
    public event Action<Timer> OnTimerFinished;

    float elapsed, sinceTick, lastTime;
    bool paused;

    public Timer(string name, float durationSeconds)
    {
        Name = name;
        Duration = durationSeconds;
    }

    /// <summary>The system time in milliseconds.</summary>
    public static long CurSystemTime { get { return DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond; } }

    public bool Started { get; private set; }

    public float RemainingTimeSec { get { return Mathf.Max(0f, Duration - elapsed); } }

    /// <summary>The share of the time that has passed, from 0 to 1.</summary>
    public float InvProgress { get { return Duration > 0f ? Mathf.Clamp01(elapsed / Duration) : 1f; } }

    public void Start()
    {
        elapsed = sinceTick = 0f;
        lastTime = Time.unscaledTime;
        paused = false;
        if (!Started)
            BaseGameController.Instance.AddTimer(this);
        Started = true;
    }

    /// <summary>Stops the timer; it raises OnTimerFinished only when asked to.</summary>
    public void Stop(bool raiseFinished = false)
    {
        if (!Started)
            return;
        Started = false;
        BaseGameController.Instance.RemoveTimer(this);
        if (raiseFinished && OnTimerFinished != null)
            OnTimerFinished(this);
    }

    public void Pause() { paused = true; }

    public void UnPause() { paused = false; }

    internal void Advance()
    {
        float dt = Time.unscaledTime - lastTime;
        lastTime = Time.unscaledTime;
        if (!Started || paused)
            return;
        elapsed += dt;
        if (elapsed >= Duration)
        {
            Stop(true);
            return;
        }
        sinceTick += dt * 1000f;
        if (sinceTick >= TickInterval)
        {
            sinceTick = TickInterval > 0 ? sinceTick % TickInterval : 0f;
            if (OnTick != null)
                OnTick(this);
        }
    }
}
