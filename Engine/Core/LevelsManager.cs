using System;
using UnityEngine;

/// <summary>
/// Loads the game's levels. A way is a named route to a level: GoByWay(way) puts the level prefab
/// Resources "Levels/&lt;way&gt;" into the scene in place of the current level, then raises OnLevelLoaded
/// (its objects have had Awake; Start comes before their first frame).
/// </summary>
public class LevelsManager
{
    public class Level
    {
        public string Way;
        public GameObject Root;
    }

    public static event Action<Level> OnLevelLoaded;

    Level current;

    public void GoByWay(string way)
    {
        GameObject prefab = Resources.Load<GameObject>("Levels/" + way);
        if (prefab == null)
        {
            Debug.LogError("LevelsManager: no level for the way " + way);
            return;
        }
        if (current != null && current.Root != null)
            UnityEngine.Object.DestroyImmediate(current.Root);
        GameObject root = UnityEngine.Object.Instantiate(prefab);
        root.name = prefab.name;
        current = new Level { Way = way, Root = root };
        if (OnLevelLoaded != null)
            OnLevelLoaded(current);
    }
}
