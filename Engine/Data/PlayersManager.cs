using System;
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// The player's save: the player's part of the data tree (its Dynamic nodes, dynamic data and generic data)
/// and the options, as JSON in Application.persistentDataPath/save.json. Load applies it to
/// CurrentGameState.Instance (a first run keeps the data's defaults) and raises OnSaveWasLoaded; it is
/// written when the application pauses or quits, by Save and by Sync.
/// </summary>
public class PlayersManager
{
    public static event Action OnSaveWasLoaded;

    private GameObject saver;

    public static string SaveFile
    {
        get { return Path.Combine(Application.persistentDataPath, "save.json"); }
    }

    public void Load()
    {
        CurrentGameState state = CurrentGameState.Instance;
        OptionsData.Instance = new OptionsData();
        if (File.Exists(SaveFile))
        {
            try
            {
                JObject save = JObject.Parse(File.ReadAllText(SaveFile));
                state.LoadState(save);
                if (save["Options"] is JObject)
                    DataJson.Serializer.Populate(save["Options"].CreateReader(), OptionsData.Instance);
            }
            catch (Exception e)
            {
                Debug.LogError("The save " + SaveFile + " cannot be read, the player starts anew: " + e.Message);
            }
        }
        if (saver == null)
        {
            saver = new GameObject("PlayersManager");
            UnityEngine.Object.DontDestroyOnLoad(saver);
            saver.AddComponent<Saver>().Owner = this;
        }
        if (OnSaveWasLoaded != null)
            OnSaveWasLoaded();
    }

    public void Save()
    {
        JObject save = CurrentGameState.Instance.SaveState();
        save["Options"] = JObject.FromObject(OptionsData.Instance, DataJson.Serializer);
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllText(SaveFile + ".tmp", save.ToString());
        File.Move(SaveFile + ".tmp", SaveFile, true);
    }

    /// <summary>
    /// Saves, then merges with the shared copy through the settings' sync algorithm and saves the result.
    /// </summary>
    public void Sync()
    {
        Save();
        SyncAlgorithm sync = InstancesManager.Settings != null ? InstancesManager.Settings.GetDefaultSyncAlgorithm(saved => Save()) : null;
        if (sync != null)
            sync.Run();
    }

    private sealed class Saver : MonoBehaviour
    {
        internal PlayersManager Owner;

        private void OnApplicationPause(bool paused)
        {
            if (paused)
                Owner.Save();
        }

        private void OnApplicationQuit()
        {
            Owner.Save();
        }
    }
}

/// <summary>
/// The player's sound and music switches, kept with the save.
/// </summary>
public class OptionsData
{
    public static OptionsData Instance { get; internal set; } = new OptionsData();

    public bool MusicEnabled = true;
    public bool SoundEnabled = true;
}
