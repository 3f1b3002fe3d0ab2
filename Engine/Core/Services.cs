using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the frame rate up while something needs it (a zoom, a scroll): with the settings' battery
/// optimization on, the game runs at 30 fps when idle and 60 while a user holds the resources.
/// </summary>
public class BatteryManager
{
    int users;

    public void AcquireResources()
    {
        users++;
        Apply();
    }

    public void ReleaseResources()
    {
        if (users > 0)
            users--;
        Apply();
    }

    void Apply()
    {
        if (InstancesManager.Settings != null && InstancesManager.Settings.useBatteryOptimization)
            Application.targetFrameRate = users > 0 ? 60 : 30;
    }
}

/// <summary>The camera zoomers that take pinch and drag input, in the order they registered.</summary>
public class InputManager
{
    readonly List<CameraZoomer> zoomers = new List<CameraZoomer>();

    public void ZoomObjectRegistration(CameraZoomer zoomer)
    {
        if (!zoomers.Contains(zoomer))
            zoomers.Add(zoomer);
    }

    public void ZoomObjectRemove(CameraZoomer zoomer)
    {
        zoomers.Remove(zoomer);
    }
}

/// <summary>The periodic (timed) bonus; RateMeController listens for its rewards.</summary>
public class PeriodicBonusController
{
    static PeriodicBonusController instance;

    public static PeriodicBonusController Instance
    {
        get { return instance ?? (instance = new PeriodicBonusController()); }
    }

    public event Action OnGetReward;
}

/// <summary>The "like us" prompt's controller; the game only makes sure it exists.</summary>
public class LikeController
{
    static LikeController instance;

    public static LikeController Instance
    {
        get { return instance ?? (instance = new LikeController()); }
    }
}
