using System;

/// <summary>
/// The start's half of the service locator: the project's settings, the managers (made anew by BaseInit, the
/// services by FullInit, each also on first use), and the engine's events that CoreEngine raises.
/// </summary>
public static partial class InstancesManager
{
    static PlayersManager playersManager;
    static LevelsManager levelsManager;
    static ProductsManager productsManager;
    static AdsManager adsManager;
    static AchievementsManager achievementsManager;
    static BatteryManager batteryManager;
    static InputManager inputManager;

    /// <summary>Each frame, for objects that are not driven by Update.</summary>
    public static event Action OnUpdate;
    /// <summary>The application went to the background (true) or came back (false).</summary>
    public static event Action<bool> OnPause;
    /// <summary>The application is quitting; raised before the save is written.</summary>
    public static event Action OnStartQuit;

    public static CoreEngine.Settings Settings { get; internal set; }

    public static PlayersManager PlayersManager
    {
        get { return playersManager ?? (playersManager = new PlayersManager()); }
    }

    public static LevelsManager LevelsManager
    {
        get { return levelsManager ?? (levelsManager = new LevelsManager()); }
    }

    public static ProductsManager ProductsManager
    {
        get { return productsManager ?? (productsManager = new ProductsManager()); }
    }

    public static AdsManager AdsManager
    {
        get { return adsManager ?? (adsManager = new AdsManager()); }
    }

    public static AchievementsManager AchievementsManager
    {
        get { return achievementsManager ?? (achievementsManager = new AchievementsManager()); }
    }

    public static BatteryManager BatteryManager
    {
        get { return batteryManager ?? (batteryManager = new BatteryManager()); }
    }

    public static InputManager InputManager
    {
        get { return inputManager ?? (inputManager = new InputManager()); }
    }

    /// <summary>A new start: the managers that need no save are made anew.</summary>
    public static void BaseInit()
    {
        WindowsManager = new WindowsManager();
        playersManager = new PlayersManager();
        levelsManager = new LevelsManager();
        batteryManager = new BatteryManager();
        inputManager = new InputManager();
    }

    /// <summary>After the save has loaded: the outside services (store, ads, game service) start anew.</summary>
    public static void FullInit()
    {
        productsManager = new ProductsManager();
        adsManager = new AdsManager();
        achievementsManager = new AchievementsManager();
    }

    /// <summary>Frees what the last screens left behind before a round.</summary>
    public static void CleanUp()
    {
        GC.Collect();
    }

    internal static void RaiseUpdate()
    {
        if (OnUpdate != null)
            OnUpdate();
    }

    internal static void RaisePause(bool paused)
    {
        if (OnPause != null)
            OnPause(paused);
    }

    internal static void RaiseStartQuit()
    {
        if (OnStartQuit != null)
            OnStartQuit();
    }
}
