using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The start-up component that the first scene holds. Start takes the project's settings from its
/// GameEntry.CreateGameSettings(), runs their OnCoreInit(fromMainScene: true, reInit: false) and OnBaseInit;
/// after that it raises InstancesManager's OnUpdate each frame, OnPause on application pause and OnStartQuit
/// on quit.
/// </summary>
public class CoreEngine : MonoBehaviour
{
    /// <summary>The project's engine settings; GameEntry.CreateGameSettings() returns the project's subclass.</summary>
    public class Settings
    {
        public string productName;
        public Resolution gameReferenceResolution;
        public bool useSharedWebStorage;
        public string sharedStorageURL;
        public string webStoragePassword;
        public string androidPublicKey;
        public bool useBatteryOptimization;
        public bool useLocalNotifications;

        /// <summary>Width over height of the reference resolution the content was made for.</summary>
        public float gameReferenceRatio
        {
            get { return (float)gameReferenceResolution.width / gameReferenceResolution.height; }
        }

        /// <summary>Switches the engine's services on for the project (called at core init).</summary>
        public virtual void ApplyDefaults()
        {
        }

        /// <summary>How the save is merged with its shared copy; none by default.</summary>
        public virtual SyncAlgorithm GetDefaultSyncAlgorithm(Action<bool> OnSaved)
        {
            return null;
        }

        public virtual string GetUniqueUserID()
        {
            return SystemInfo.deviceUniqueIdentifier;
        }

        public virtual void OnCoreInit(bool fromMainScene, bool reInit)
        {
            ApplyDefaults();
        }

        public virtual void OnBaseInit()
        {
        }

        /// <summary>A few lines that identify the build and the player (for bug reports).</summary>
        public virtual string GetDebugData()
        {
            return productName + " " + Application.version + "\nUser: " + GetUniqueUserID();
        }
    }

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
        Settings settings = CreateGameSettings();
        InstancesManager.Settings = settings;
        settings.OnCoreInit(true, false);
        settings.OnBaseInit();
    }

    /// <summary>The settings of the project's GameEntry.CreateGameSettings(), found among the loaded assemblies.</summary>
    static Settings CreateGameSettings()
    {
        foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
        {
            Type entry = a.GetType("GameEntry");
            MethodInfo create = entry != null ? entry.GetMethod("CreateGameSettings", BindingFlags.Public | BindingFlags.Static, null, Type.EmptyTypes, null) : null;
            if (create != null && typeof(Settings).IsAssignableFrom(create.ReturnType))
                return (Settings)create.Invoke(null, null);
        }
        throw new InvalidOperationException("No GameEntry.CreateGameSettings() in the loaded assemblies");
    }

    void Update()
    {
        InstancesManager.RaiseUpdate();
    }

    void OnApplicationPause(bool paused)
    {
        InstancesManager.RaisePause(paused);
    }

    void OnApplicationQuit()
    {
        InstancesManager.RaiseStartQuit();
    }
}
