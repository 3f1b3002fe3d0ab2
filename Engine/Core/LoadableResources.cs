using System.Collections.Generic;
using UnityEngine;

/// <summary>The framework's own prefabs, by their Resources paths.</summary>
public static class LoadableResources
{
    public const string DevToDevSettings = "Core/DevToDevSettings";
    public const string LoadingScreen = "Core/LoadingScreen";

    public static T Load<T>(string path) where T : Object
    {
        return Resources.Load<T>(path);
    }
}

/// <summary>Sprite collections loaded when first asked for, from Resources "SpriteCollections/&lt;name&gt;".</summary>
public class DynamicResourcesManager
{
    static DynamicResourcesManager instance;

    readonly Dictionary<string, tk2dSpriteCollectionData> collections = new Dictionary<string, tk2dSpriteCollectionData>();

    public static DynamicResourcesManager Instance
    {
        get { return instance ?? (instance = new DynamicResourcesManager()); }
    }

    /// <summary>The collection of that name, or null when there is none.</summary>
    public tk2dSpriteCollectionData LoadCollectionByName(string name)
    {
        tk2dSpriteCollectionData c;
        if (!collections.TryGetValue(name, out c) || c == null)
            collections[name] = c = Resources.Load<tk2dSpriteCollectionData>("SpriteCollections/" + name);
        return c;
    }
}
