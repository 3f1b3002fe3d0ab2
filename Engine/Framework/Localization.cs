using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Localized strings, read from one plain "key = text" file (Resources/Localization/en.txt beside
/// the program). A key that the file does not hold answers itself.
/// </summary>
public class LocalizationManager
{
    public static string ID_Prefix_Text = "ID_Text_";

    static Dictionary<string, string> strings;

    static Dictionary<string, string> Strings
    {
        get
        {
            if (strings == null)
            {
                strings = new Dictionary<string, string>();
                string path = Path.Combine(AppContext.BaseDirectory, "Resources", "Localization", "en.txt");
                if (File.Exists(path))
                    foreach (string line in File.ReadAllLines(path))
                    {
                        int eq = line.IndexOf('=');
                        if (eq > 0 && !line.StartsWith("#"))
                            strings[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim().Replace("\\n", "\n");
                    }
            }
            return strings;
        }
    }

    /// <summary>The text for the key, or the key itself when there is none. The flag changes nothing.</summary>
    public static string GetLocalizedString(string id, bool fallbackToId = true)
    {
        string text;
        if (string.IsNullOrEmpty(id))
            return string.Empty;
        return Strings.TryGetValue(id, out text) ? text : id;
    }

    public string GetLocalizedStringUseID(string id, bool fallbackToId = true)
    {
        return GetLocalizedString(id, fallbackToId);
    }
}

/// <summary>Localizes the NGUI label on its object with the key ID when the object is created.</summary>
public class GUILocalization : MonoBehaviour
{
    public string ID;

    void Awake()
    {
        var label = GetComponent<UILabel>();
        if (label != null && !string.IsNullOrEmpty(ID))
            label.text = LocalizationManager.GetLocalizedString(ID);
    }
}
