/// <summary>The service locator: the framework's managers, made on first use.</summary>
public static partial class InstancesManager
{
    static SceneLayersManager sceneLayersManager;
    static LocalizationManager localizationManager;

    public static SceneLayersManager SceneLayersManager
    {
        // Made on first read and then kept; there is no setter, so the manager each SceneLayer
        // registers into in Awake is the one every later lookup gets.
        get { return sceneLayersManager ?? (sceneLayersManager = new SceneLayersManager()); }
    }

    public static LocalizationManager LocalizationManager
    {
        // Its text lookups are static, so this instance only serves calls to
        // GetLocalizedStringUseID.
        get { return localizationManager ?? (localizationManager = new LocalizationManager()); }
    }
}
