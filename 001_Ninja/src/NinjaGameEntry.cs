/*
 * Supplies the engine's game settings: fixed product values, progress sync, a user ID from the
 * achievements manager, and a debug string that lists active tutorials. Startup runs in order:
 * OnCoreInit records whether the game began from the main scene and starts base init, and
 * OnBaseInit then loads the player. From the main scene, full init waits for the save-loaded event
 * and then shows a loading screen; otherwise full init runs at once.
 */
using UnityEngine;

public class GameEntry
{
    /// <summary>
    /// Expose this method in project in order to use ninja capability
    /// </summary>
    public static CoreEngine.Settings CreateGameSettings()
    {
        return new NinjaSettings();
    }
}

public class NinjaSettings : CoreEngine.Settings
{
    protected bool startedFromMainScene;

    public NinjaSettings()
    {
        productName = "Ninja2";
        // Reference resolution for layout, a 750 by 1334 portrait frame.
        gameReferenceResolution = new Resolution
        {
            width = 750,
            height = 1334
        };
        useSharedWebStorage = false;
        sharedStorageURL = @"http://storage.example/?webfilename=";
        webStoragePassword = @"YOUR_WEB_STORAGE_PASSWORD";
        androidPublicKey = @"YOUR_ANDROID_PUBLIC_KEY";
        useBatteryOptimization = false;
        useLocalNotifications = true;
    }

    /// <summary>
    /// Apply engine to use fb, achievements, iap etc.
    /// </summary>
    public override void ApplyDefaults()
    {
    }

    public override SyncAlgorithm GetDefaultSyncAlgorithm(System.Action<bool> OnSaved)
    {
        return new SyncProgressAlgorithm(OnSaved);
    }

    public override string GetUniqueUserID()
    {
        return InstancesManager.AchievementsManager.GetUserID();
    }

    public override void OnCoreInit(bool fromMainScene, bool reInit)
    {
        base.OnCoreInit(fromMainScene, reInit);
        // Must be set before base init, since OnBaseInit reads it to choose between waiting for
        // the save and initialising at once.
        startedFromMainScene = fromMainScene;

        // Init all base settings
        InstancesManager.BaseInit();
    }

    public override void OnBaseInit()
    {
        if (startedFromMainScene)
        {
            // Subscribed before the player load below, so the handler is already in place when
            // that load reports the save.
            PlayersManager.OnSaveWasLoaded += CurrentPlayer_OnSaveWasLoaded;
        }

        // The settings prefab is optional; when it is found, one instance is created and given the
        // prefab's name without Unity's clone suffix.
        GameObject devToDevPrefab = LoadableResources.Load<GameObject>(LoadableResources.DevToDevSettings);
        if (devToDevPrefab != null)
        {
            GameObject devtodev = GameObject.Instantiate(devToDevPrefab);
            devtodev.name = devToDevPrefab.name;
        }

        InstancesManager.PlayersManager.Load();

        if (!startedFromMainScene)
        {
            // In this case we just reload main scene, all inits is ok and no any dependencies 
            // e.g. we don't need wait FB or social network inits, no need reload save
            InstancesManager.FullInit();
        }
    }

    private void CurrentPlayer_OnSaveWasLoaded()
    {
        InstancesManager.FullInit();
        SceneLayer sceneLayer = InstancesManager.SceneLayersManager.TopMostLayer;

        var loadingScreen = LoadableResources.Load<GameObject>(LoadableResources.LoadingScreen);
        // The loading screen goes under the top-most layer, and its sprite is set to draw through
        // that layer's camera.
        var tempLoadingScreen = GameObject.Instantiate(loadingScreen, sceneLayer.transform, false);
        (tempLoadingScreen.Sprite() as tk2dSprite).viewCamera = sceneLayer.mainCamera;
    }

    public override string GetDebugData()
    {
        var activeTargets = TutorialController.GetActive();
        // Example: two active tutorials A and B give the base data plus a Tutorial line reading A,
        // B, with a trailing comma.
        if (activeTargets.Count != 0)
        {
            string result = base.GetDebugData() + "\nTutorial: ";
            for (int i = 0; i < activeTargets.Count; ++i)
            {
                result += activeTargets[i].Name + ", ";
            }
            return result;
        }
        else
        {
            return base.GetDebugData();
        }
    }
}
