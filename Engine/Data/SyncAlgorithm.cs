using System;
using System.IO;
using Newtonsoft.Json.Bson;
using UnityEngine;

/// <summary>
/// The shared (cloud) copy of the player's progress.
/// </summary>
public interface ISharedData
{
    string Tag { get; }

    /// <summary>
    /// Fills a new shared copy from the local state.
    /// </summary>
    void Init(CurrentGameState source);

    void ReplaceAllFromShared();

    /// <summary>
    /// Merges the shared copy and the local state both ways.
    /// </summary>
    void Sync();
}

/// <summary>
/// One round with the shared copy of the progress. The shared storage is a file of BSON (as base64 text)
/// under Application.persistentDataPath/shared, named after the data tag (and the user id when given).
/// Run reads it, or starts it from the local state; merges it both ways (ISharedData.Sync) unless onlyLoad;
/// hands it to onSharedDataLoaded; writes it back unless onlyLoad; then calls onSaved(written).
/// A copy that this device wrote last (the device keeps what it wrote beside the save) is not merged but
/// started anew from the local state, so a value lowered since (a lost rating) does not come back.
/// A device with no network reaches no shared storage: Run then only calls onSaved(false).
/// </summary>
public abstract class SyncAlgorithm
{
    protected readonly string uid;
    protected readonly bool onlyLoad;
    protected readonly Action<string, ISharedData> onSharedDataLoaded;
    protected readonly Action<bool> onSaved;

    protected SyncAlgorithm(Action<bool> onSaved) : this(null, false, null, onSaved)
    {
    }

    protected SyncAlgorithm(Action<string, ISharedData> onSharedDataLoaded, Action<bool> onSaved) : this(null, false, onSharedDataLoaded, onSaved)
    {
    }

    protected SyncAlgorithm(string uid, Action<string, ISharedData> onSharedDataLoaded, Action<bool> onSaved) : this(uid, false, onSharedDataLoaded, onSaved)
    {
    }

    protected SyncAlgorithm(string uid, bool onlyLoad, Action<string, ISharedData> onSharedDataLoaded, Action<bool> onSaved)
    {
        this.uid = uid;
        this.onlyLoad = onlyLoad;
        this.onSharedDataLoaded = onSharedDataLoaded;
        this.onSaved = onSaved;
    }

    protected abstract string GetDataTag();

    protected abstract ISharedData AllocateDefault();

    protected abstract ISharedData Deserialize(string data);

    public string SharedFile
    {
        get { return Path.Combine(Application.persistentDataPath, "shared", GetDataTag() + (string.IsNullOrEmpty(uid) ? "" : "_" + uid) + ".bson"); }
    }

    public void Run()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            if (onSaved != null)
                onSaved(false);
            return;
        }
        string file = SharedFile, written = Path.Combine(Application.persistentDataPath, Path.GetFileName(file) + ".written");
        string text = File.Exists(file) ? File.ReadAllText(file) : null;
        ISharedData shared;
        if (text != null && (onlyLoad || !File.Exists(written) || File.ReadAllText(written) != text))
        {
            shared = Deserialize(text);
            if (!onlyLoad)
                shared.Sync();
        }
        else
        {
            shared = AllocateDefault();
            shared.Init(CurrentGameState.Instance);
        }
        if (onSharedDataLoaded != null)
            onSharedDataLoaded(uid, shared);
        if (!onlyLoad)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            text = Serialization.SerializeBSONToData(shared);
            File.WriteAllText(file, text);
            File.WriteAllText(written, text);
        }
        if (onSaved != null)
            onSaved(!onlyLoad);
    }
}

/// <summary>
/// BSON as base64 text, with the data tree's JSON rules.
/// </summary>
public static class Serialization
{
    public static string SerializeBSONToData(object value)
    {
        using (MemoryStream stream = new MemoryStream())
        {
            using (BsonDataWriter writer = new BsonDataWriter(stream))
                DataJson.Serializer.Serialize(writer, value);
            return Convert.ToBase64String(stream.ToArray());
        }
    }

    public static T DeSerializeBSONFromData<T>(string data)
    {
        using (BsonDataReader reader = new BsonDataReader(new MemoryStream(Convert.FromBase64String(data))))
            return DataJson.Serializer.Deserialize<T>(reader);
    }
}
