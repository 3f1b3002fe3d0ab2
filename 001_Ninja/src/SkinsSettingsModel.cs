/*
 * Settings for enemy and background skins. They hold drop probabilities by item quality,
 * background prefabs that each carry a list of colors and boss types, and enemy skins that map
 * enemy types to prefab names. The chosen background and color are kept as current state. Choosing
 * a background, either by index or by stepping through the list, also picks a random color from
 * that background. Until a background is chosen, CurrentBackgroundPrefab returns the first entry
 * and the color stays white.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using System;
using UnityEngine;
using System.Linq;

public class SkinsSettingsModel : DataNode
{
    /// <summary>
    /// debugCounter is static, so the stepping position through the backgrounds is shared by every
    /// instance of this class.
    /// </summary>
    static int debugCounter = 0;

    protected BackgroundSkin currentBackgroundPrefab = null;

    [JsonObject]
    public class SkinColor : ICloneable
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public SkinColor(UnityEngine.Color c)
        {
            r = c.r; g = c.g; b = c.b; a = c.a;
        }

        public SkinColor()
            : this(UnityEngine.Color.white)
        {
        }

        public Color GetColor()
        {
            return new Color(r, g, b, a);
        }

        /// <summary>
        /// Equal to another SkinColor, or to a UnityEngine.Color, only when all four components
        /// match exactly. Any other type gives false.
        /// </summary>
        public override bool Equals(object obj)
        {
            var c = obj as SkinColor;
            if (c != null)
                return this.r == c.r && this.g == c.g && this.b == c.b && this.a == c.a;

            if (obj is UnityEngine.Color)
            {
                var color = (UnityEngine.Color)obj;
                return this.r == color.r && this.g == color.g && this.b == color.b && this.a == color.a;
            }

            return false;
        }

        public override int GetHashCode()
        {
            // XOR of the component hashes gives two SkinColors with equal components the same
            // hash.
            return r.GetHashCode() ^ g.GetHashCode() ^ b.GetHashCode() ^ a.GetHashCode();
        }

        public object Clone()
        {
            // The clone gets its own four floats, copied through a Color.
            return new SkinColor(this.GetColor());
        }
    }

    public class BackgroundSkin
    {
        public string PrefabName;
        public float SpawnX;
        public List<SkinColor> Colors = new List<SkinColor>();
        public string NetGradientSpriteName = string.Empty;
        public List<EnemyTypes> PossibleBossTypes = new List<EnemyTypes>();
    }

    public class EnemySkin : ICloneable
    {
        public string SkinName;
        public Dictionary<EnemyTypes, string> EnemyPrefabs = new Dictionary<EnemyTypes, string>();

        public override bool Equals(object obj)
        {
            var c = obj as EnemySkin;
            if (c == null)
                return false;

            // Equality needs the same name and the same prefab mapping. The hash below uses the
            // mapping's size, which equal mappings share.
            return SkinName == c.SkinName && EnemyPrefabs.DictionaryEqual(c.EnemyPrefabs);
        }

        public override int GetHashCode()
        {
            return SkinName.GetHashCode() ^ EnemyPrefabs.Count.GetHashCode();
        }

        public object Clone()
        {
            return new EnemySkin()
                   {
                           SkinName = this.SkinName,
                           EnemyPrefabs = this.EnemyPrefabs.CloneDictionary()
                   };
        }
    }

    [JsonProperty]
    public Dictionary<ItemQualityTypes, float> Probabilities = new Dictionary<ItemQualityTypes, float>();

    [JsonProperty]
    public List<BackgroundSkin> BackgroundPrefabs = new List<BackgroundSkin>();

    [JsonProperty]
    public List<EnemySkin> EnemySkins = new List<EnemySkin>();

    /// <summary>
    /// The parameterless SkinColor constructor makes this start as white.
    /// </summary>
    protected SkinColor currentBackgroundColor = new SkinColor();

    public SkinsSettingsModel() {}

    public string GetEnemyPrefabName(string enemySkinName, EnemyTypes type)
    {
        for (int i = 0; i < EnemySkins.Count; i++)
        {
            // The first skin with a matching name wins. If that skin has no prefab for the type,
            // the dictionary indexer throws.
            if (EnemySkins[i].SkinName == enemySkinName)
                return EnemySkins[i].EnemyPrefabs[type];
        }

        // if can't found enemy settings for specified enemySkin - use first (for ex if bad chance settings)
        return EnemySkins[0].EnemyPrefabs[type];
    }

    public BackgroundSkin CurrentBackgroundPrefab
    {
        get { return currentBackgroundPrefab != null ? currentBackgroundPrefab : BackgroundPrefabs[0]; }
    }

    public UnityEngine.Color CurrentBackgroundColor
    {
        get { return this.currentBackgroundColor.GetColor(); } 
    }

    public void SetRandomBackgroundPrefabName()
    {
        //debug settings - go over all prefabName one by one
        currentBackgroundPrefab = GetNextBackgroundPrefabName();

        // Picking the color must come after the background is set, because the color is drawn from
        // the current background's list.
        SetRandomBackgroundColor();
    }

    public void SetBackgroundPrefab(int numBackground)
    {
        currentBackgroundPrefab = BackgroundPrefabs[numBackground];

        SetRandomBackgroundColor();
    }

    public BackgroundSkin GetNextBackgroundPrefabName()
    {
        // Steps through the backgrounds in order and wraps around: with three backgrounds,
        // successive calls return entries 0, 1, 2, then 0 again. The list must not be empty.
        var result = BackgroundPrefabs[debugCounter];
        debugCounter++;
        if (debugCounter >= BackgroundPrefabs.Count)
            debugCounter = 0;

        return result;
    }

    public BackgroundSkin GetRandomBackgroundPrefabName()
    {
        return BackgroundPrefabs.GetRandomElement();
    }

    public void SetRandomBackgroundColor()
    {
        currentBackgroundColor = GetRandomBackgroundColor();
    }

    public SkinColor GetRandomBackgroundColor()
    {
        // Draws from CurrentBackgroundPrefab, so before any background is chosen it uses the first
        // background's colors.
        return CurrentBackgroundPrefab.Colors.GetRandomElement();
    }
}
