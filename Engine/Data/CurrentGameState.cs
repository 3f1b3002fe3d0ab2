using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using UnityEngine;

/// <summary>
/// The data tree: every DataNode model by dotted path ("Settings.SkinsSettings", "Items.Skins.default").
/// It is read from the JSON files of DataFolder, one file per top-level group named after it. In a file,
/// an object with "$type" is a node of that class (its other members are the model's fields); any other
/// object is a group of nodes. "$storage": "Dynamic" on a group or node marks what is saved with the player.
/// Links are resolved once everything is read; PlayersManager.Load then applies the player's save.
/// </summary>
public class CurrentGameState
{
    public static string DataFolder = Path.Combine(AppContext.BaseDirectory, "Resources", "Data");

    private static CurrentGameState instance;

    private readonly List<DataNode> nodes = new List<DataNode>();
    private readonly Dictionary<string, DataNode> byPath = new Dictionary<string, DataNode>();

    public GenericDataStorage GenericDataStorage { get; private set; } = new GenericDataStorage();

    /// <summary>
    /// The tree, read from DataFolder on first use.
    /// </summary>
    public static CurrentGameState Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new CurrentGameState();
                instance.LoadData(DataFolder);
            }
            return instance;
        }
    }

    /// <summary>
    /// Drops the tree: the next Instance reads the data again, as on a first run.
    /// </summary>
    public static void Reset()
    {
        instance = null;
    }

    public DataNode GetModel(string path)
    {
        DataNode node;
        return path != null && byPath.TryGetValue(path, out node) ? node : null;
    }

    public T GetModel<T>(string path) where T : DataNode
    {
        return GetModel(path) as T;
    }

    /// <summary>
    /// Every node of type T under the group, at any depth, in data order.
    /// </summary>
    public List<T> GetAllModelsInGroup<T>(string groupPath) where T : DataNode
    {
        string prefix = groupPath + ".";
        List<T> result = new List<T>();
        foreach (DataNode node in nodes)
        {
            T model = node as T;
            if (model != null && node.path.StartsWith(prefix, StringComparison.Ordinal))
                result.Add(model);
        }
        return result;
    }

    internal static DataNode CreateNode(Type type, string name)
    {
        DataNode node = type.GetConstructor(Type.EmptyTypes) != null
            ? (DataNode)Activator.CreateInstance(type)
            : (DataNode)Activator.CreateInstance(type, name);
        node.name = name;
        return node;
    }

    private void LoadData(string folder)
    {
        if (Directory.Exists(folder))
        {
            string[] files = Directory.GetFiles(folder, "*.json");
            Array.Sort(files, StringComparer.Ordinal);
            foreach (string file in files)
                ReadGroup(JObject.Parse(File.ReadAllText(file)), Path.GetFileNameWithoutExtension(file), NodeStorageType.Static);
        }
        else
        {
            Debug.LogWarning("No game data in " + folder);
        }
        foreach (DataNode node in nodes)
            node.OnLoaded();
        ResolveAllLinks();
    }

    private void ReadGroup(JObject group, string path, NodeStorageType storage)
    {
        JToken mark = group["$storage"];
        if (mark != null)
            storage = mark.ToObject<NodeStorageType>(DataJson.Serializer);
        group.Remove("$storage");
        if (group["$type"] == null)
        {
            foreach (JProperty child in group.Properties())
            {
                if (child.Value is JObject)
                    ReadGroup((JObject)child.Value, path + "." + child.Name, storage);
            }
            return;
        }

        string typeName = (string)group["$type"];
        group.Remove("$type");
        Type type = DataJson.Binder.BindToType(null, typeName);
        if (!typeof(DataNode).IsAssignableFrom(type) || byPath.ContainsKey(path))
            throw new InvalidDataException("Data node " + path + ": " + typeName + " is not a DataNode, or the path is taken");
        DataNode node = CreateNode(type, path.Substring(path.LastIndexOf('.') + 1));
        node.path = path;
        node.storage = storage;
        DataJson.Serializer.Populate(group.CreateReader(), node);
        nodes.Add(node);
        byPath[path] = node;
    }

    /// <summary>
    /// The player's part of the tree: the Dynamic nodes, the dynamic data of every node, the generic data.
    /// </summary>
    internal JObject SaveState()
    {
        JsonSerializer json = DataJson.Serializer;
        JObject saved = new JObject();
        JObject dynamic = new JObject();
        foreach (DataNode node in nodes)
        {
            if (node.StorageType == NodeStorageType.Dynamic)
                saved[node.path] = JObject.FromObject(node, json);
            if (node.dynamicData.Count > 0)
                dynamic[node.path] = JObject.FromObject(node.dynamicData, json);
        }
        return new JObject { ["Nodes"] = saved, ["Dynamic"] = dynamic, ["Generic"] = JObject.FromObject(GenericDataStorage, json) };
    }

    internal void LoadState(JObject save)
    {
        JsonSerializer json = DataJson.Serializer;
        foreach (JProperty saved in Children(save["Nodes"]))
        {
            DataNode node = GetModel(saved.Name);
            if (node != null && node.StorageType == NodeStorageType.Dynamic)
            {
                json.Populate(saved.Value.CreateReader(), node);
                node.OnLoaded();
            }
        }
        foreach (JProperty saved in Children(save["Dynamic"]))
        {
            DataNode node = GetModel(saved.Name);
            if (node != null)
                node.dynamicData = saved.Value.ToObject<Dictionary<string, object>>(json);
        }
        if (save["Generic"] is JObject)
            json.Populate(save["Generic"].CreateReader(), GenericDataStorage);
        ResolveAllLinks();
    }

    private static IEnumerable<JProperty> Children(JToken token)
    {
        return token is JObject ? ((JObject)token).Properties() : new JProperty[0];
    }

    private void ResolveAllLinks()
    {
        List<object> providers = new List<object>(GenericDataStorage.Data.Values);
        foreach (DataNode node in nodes)
        {
            ResolveLinks(node.GetLinks(), this);
            providers.AddRange(node.dynamicData.Values);
        }
        foreach (object data in providers)
        {
            IModelLinksProvider provider = data as IModelLinksProvider;
            if (provider != null)
            {
                ResolveLinks(provider.GetLinks(), this);
                provider.OnLinked();
            }
        }
    }

    internal static void ResolveLinks(List<IModelLink> links, CurrentGameState tree)
    {
        foreach (IModelLink link in links)
        {
            string path = link.GetLinkPath();
            if (string.IsNullOrEmpty(path))
                continue;
            DataNode model = tree.GetModel(path);
            if (model == null)
                Debug.LogWarning("Data link to a missing node: " + path);
            link.SetLinkedModel(model);
        }
    }
}

/// <summary>
/// The player's loose data by key (RateMeData, CurrentDayQuestData...), saved with the player.
/// </summary>
public class GenericDataStorage : GenericDataContainer<object>
{
    /// <summary>
    /// Null when absent.
    /// </summary>
    public T GetData<T>(string key) where T : class
    {
        object value;
        return data.TryGetValue(key, out value) ? value as T : null;
    }

    public void AddData(string key, object value)
    {
        this[key] = value;
    }

    /// <summary>
    /// The stored value, or a new one from create that is stored first.
    /// </summary>
    public T GetSafeData<T>(string key, Func<T> create) where T : class
    {
        T value = GetData<T>(key);
        if (value == null)
        {
            value = create();
            AddData(key, value);
        }
        return value;
    }
}

/// <summary>
/// How models, dynamic data and saves are written: classes named without their assembly ("$type":
/// "SkinModel"), enums by name, lists replaced rather than appended to. In a DataNode only fields and
/// [JsonProperty] members count (its plain properties are computed); a member that holds a DataNode or a
/// delegate is never written (nodes are reached by path, through links).
/// </summary>
internal static class DataJson
{
    internal class GameTypesBinder : DefaultSerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            return typeof(DataNode).Assembly.GetType(typeName) ?? base.BindToType(assemblyName, typeName);
        }

        public override void BindToName(Type serializedType, out string assemblyName, out string typeName)
        {
            base.BindToName(serializedType, out assemblyName, out typeName);
            if (serializedType.Assembly == typeof(DataNode).Assembly)
                assemblyName = null;
        }
    }

    private class Resolver : DefaultContractResolver
    {
        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            JsonProperty property = base.CreateProperty(member, memberSerialization);
            bool computed = member is PropertyInfo && typeof(DataNode).IsAssignableFrom(member.DeclaringType)
                && member.GetCustomAttribute<JsonPropertyAttribute>(true) == null;
            if (computed || typeof(DataNode).IsAssignableFrom(property.PropertyType) || typeof(Delegate).IsAssignableFrom(property.PropertyType))
                property.Ignored = true;
            return property;
        }
    }

    internal static readonly GameTypesBinder Binder = new GameTypesBinder();

    internal static readonly JsonSerializer Serializer = JsonSerializer.Create(new JsonSerializerSettings
    {
        TypeNameHandling = TypeNameHandling.Auto,
        SerializationBinder = Binder,
        ContractResolver = new Resolver(),
        ObjectCreationHandling = ObjectCreationHandling.Replace,
        Converters = { new StringEnumConverter() },
        Formatting = Formatting.Indented
    });
}
