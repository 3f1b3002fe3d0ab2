/*
 * Stores values of type T under string keys, and Newtonsoft.Json serializes only the dictionary
 * field. The indexer reads and writes entries directly.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// OptIn means only members marked JsonProperty are serialized, so the Data property is skipped.
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public class GenericDataContainer<T>
{
    [JsonProperty]
    protected Dictionary<string, T> data = new Dictionary<string, T>();

    public Dictionary<string, T> Data { get => this.data; }

    public bool ContainsDataType(string typeName)
    {
        return this.data.ContainsKey(typeName);
    }

    public void Remove(string typeName)
    {
        if (this.ContainsDataType(typeName))
        {
            this.data.Remove(typeName);
        }
    }

    public T this[string key]
    {
        get
        {
            // Throws KeyNotFoundException when the key is absent, unlike the setter.
            return this.data[key];
        }
        set
        {
            // Adds a missing key instead of failing, so a second assignment to one key replaces
            // its value.
            if (this.data.ContainsKey(key))
            {
                this.data[key] = value;
            }
            else
            {
                this.data.Add(key, value);
            }
        }
    }
}
