/*
 * Controls Unity's global time scale through static methods that rely on the one scene instance
 * that Awake registers and OnDestroy clears. Every method that sets the scale first cancels the
 * LeanTween tweens on that instance, so a tween already running cannot overwrite the new value.
 * Stop remembers the current scale before freezing time. Resume either snaps back to 1 or tweens
 * up from that remembered scale.
 */
using System;
using UnityEngine;

public class GameTimeManager : MonoBehaviourEx
{
	protected static GameTimeManager instance;

	public static event Action OnGamePaused;
	public static event Action OnGameUnpaused;

	public static bool IsStopped
	{
		get
		{
			return Time.timeScale == 0;
		}
	}

    protected static float currentTimeScale;

    protected override void Awake()
    {
    
        base.Awake();
        instance = this;

    }

	public static void Stop()
	{
		if (OnGamePaused != null)
		{
			OnGamePaused();
		}
        LeanTween.cancel(instance.gameObject);
        currentTimeScale = Time.timeScale;
        Time.timeScale = 0;
		
	}

    public static void Resume()
	{
		if (OnGameUnpaused != null)
		{
			OnGameUnpaused();
		}
        if (currentTimeScale > 0.9f)
        {
            LeanTween.cancel(instance.gameObject);
            Time.timeScale = 1;
        }
        else
        {
            // The ramp shortens the nearer the saved scale is to 1. With SlowStartTime 3 and a
            // saved scale of 0.4, the time is 3 * 0.6 / 0.9 = 2 seconds. Any scale below 0.1 is
            // clamped, so it gets the full 3 seconds.
            float time = PlayerController.Instance.PlayerInfo.Settings.SlowStartTime * (1 - Mathf.Max(0.1f, currentTimeScale)) / 0.9f;
            SlowStart(time, currentTimeScale);
        }
	}

	public static void SlowStart(float time, float from = 0.1f)
	{
		LeanTween.cancel(instance.gameObject);
        // The tween has to ignore the time scale, because it is the thing raising that scale from
        // values as low as 0.
        LeanTween.value(instance.gameObject, (float val) =>
        {
            Time.timeScale = val;
        }, from, 1, time).setIgnoreTimeScale(true);
	}
	
	public static void StopSlow()
	{
		// Cancels any slow-motion tween and starts a zero-length tween whose only value is 1.
		SlowStart(0, 1f);
	}

	public static void SlowOn(float value = 0.1f)
	{
		LeanTween.cancel(instance.gameObject);
		Time.timeScale = value;
	}
	
	public static void SlowOff(float time = 7f)
	{
		SlowStart(time);
	}
    
    protected override void OnDestroy()
    {
        base.OnDestroy();
        instance = null;
    }
}
