using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// Static: game data, not saved. Dynamic: saved with the player (the data marks it with "$storage").
/// AlwaysStatic: a model class that is never saved, whatever the data says.
/// </summary>
public enum NodeStorageType
{
    Static,
    Dynamic,
    AlwaysStatic
}

/// <summary>
/// A reference by dotted path that the tree fills in after loading.
/// </summary>
public interface IModelLink
{
    string GetLinkPath();
    void SetLinkedModel(DataNode model);
}

/// <summary>
/// Dynamic data that holds links of its own: they are resolved after loading, then OnLinked is called.
/// </summary>
public interface IModelLinksProvider
{
    List<IModelLink> GetLinks();
    void OnLinked();
}

/// <summary>
/// One model of the data tree that CurrentGameState owns, addressed by its dotted path.
/// Its fields are read from the data (and the save) by Newtonsoft.Json.
/// </summary>
public class DataNode : ICloneable
{
    internal string name = string.Empty;
    internal string path = string.Empty;
    internal NodeStorageType storage = NodeStorageType.Static;
    internal Dictionary<string, object> dynamicData = new Dictionary<string, object>();

    public DataNode()
    {
    }

    public DataNode(string name)
    {
        this.name = name;
    }

    /// <summary>
    /// The last segment of the node's path.
    /// </summary>
    [JsonIgnore]
    public string Name
    {
        get { return name; }
        protected set { name = value; }
    }

    [JsonIgnore]
    public virtual NodeStorageType StorageType
    {
        get { return storage; }
    }

    /// <summary>
    /// Per-player data hung on this node at run time (saved with the player), by key.
    /// </summary>
    [JsonIgnore]
    public IReadOnlyDictionary<string, object> AttachedDynamicData
    {
        get { return dynamicData; }
    }

    public string GetFullPath()
    {
        return string.IsNullOrEmpty(path) ? name : path;
    }

    public virtual List<IModelLink> GetLinks()
    {
        return new List<IModelLink>();
    }

    public virtual string GetDefaultLocalizationID()
    {
        // Same prefix as LocalizationManager.ID_Prefix_Text.
        return "ID_Text_" + GetFullPath();
    }

    public void AddDynamicModel(string key, object data)
    {
        dynamicData[key] = data;
    }

    public T GetDynamicModelData<T>(string key) where T : class
    {
        object data;
        return dynamicData.TryGetValue(key, out data) ? data as T : null;
    }

    /// <summary>
    /// A deep copy of the node's data (a new instance filled from its JSON), with its links resolved
    /// and the same dynamic data; the copy is not put in the tree.
    /// </summary>
    public object Clone()
    {
        DataNode clone = CurrentGameState.CreateNode(GetType(), name);
        clone.path = path;
        clone.storage = storage;
        clone.dynamicData = new Dictionary<string, object>(dynamicData);
        DataJson.Serializer.Populate(JObject.FromObject(this, DataJson.Serializer).CreateReader(), clone);
        clone.Deserialized();
        InitClone(clone);
        CurrentGameState.ResolveLinks(clone.GetLinks(), CurrentGameState.Instance);
        return clone;
    }

    internal void OnLoaded()
    {
        Deserialized();
    }

    /// <summary>
    /// Called after the node's fields were read from the data or the save.
    /// </summary>
    protected virtual void Deserialized()
    {
    }

    /// <summary>
    /// Lets a model finish its copy in Clone.
    /// </summary>
    protected virtual void InitClone(DataNode clone)
    {
    }
}

/// <summary>
/// A list whose Clone copies the items too (those that are ICloneable).
/// </summary>
public class CloneableList<T> : List<T>, ICloneable
{
    public object Clone()
    {
        CloneableList<T> copy = new CloneableList<T>();
        foreach (T item in this)
        {
            ICloneable c = item as ICloneable;
            copy.Add(c != null ? (T)c.Clone() : item);
        }
        return copy;
    }
}
