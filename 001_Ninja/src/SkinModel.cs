/*
 * Fixed settings for one skin (prefabs, sounds, shooting, tower and unlock parameters), plus
 * per-skin dynamic data created the first time it is needed. GetData attaches a SkinData sized by
 * BonusSlotsCount on the first call and returns that attached object on later calls. GetSkinSound
 * prefers the sounds of the skin modifications in use, checked in the order they are listed, and
 * falls back to the skin's own sounds.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

public class SkinModel : ItemModel
{
    public static readonly string Path = "Items.Skins";
    [JsonProperty]
    public string HeroPrefab = "default";
    [JsonProperty]
    public string ShellPrefab = "default";
    [JsonProperty] 
    public List<string> SkinSounds = new List<string>();
    [JsonProperty]
    public float ShootSpeedCoef = 1;
    [JsonProperty]
    public float TowerFallSpeedCoeff = 1f;
    [JsonProperty]
    public float DeathPointPositionTowerHeightRatio = 0.5f;
    [JsonProperty]
    public float ShootsPerSecond;
    [JsonProperty]
    public int BonusSlotsCount = 1;
    [JsonProperty]
    public float ShootDamage = 1f;
    [JsonProperty]
    public Condition UnblockCondition = Condition.None;
    [JsonProperty]
    public int MinLvl = 0;
    [JsonProperty]
    public SizeType Size = SizeType.Default;

    public enum Condition
    {
        None,
        Level,
        Money,
    }

    public enum SizeType
    {
        None,
        Default,
        Small,
        Huge
    }

    public SkinModel(string name) : base(name)
    {
    }

    public SkinData GetData()
    {
        // On the first call the new data gets BonusSlotsCount empty slots. Later calls return the
        // stored object even if BonusSlotsCount has changed since.
        if (GetDynamicModelData<SkinData>(SkinData.Path) == null)
        {
            var skinData = new SkinData(BonusSlotsCount);
            AddDynamicModel(SkinData.Path, skinData);
        }
        return AttachedDynamicData[SkinData.Path] as SkinData;
    }

    public string GetSkinSound()
    {
        var skinMods = GetData().UsedSkinModifications;
        for (var i = 0;i<skinMods.Count;i++)
        {
            // Looks up every modification whose full path equals the equipped entry, once for each
            // equipped entry.
            var skinModsWithSounds = CurrentGameState.Instance.GetAllModelsInGroup<SkinModificationModel>(SkinModificationModel.Path).FindAll(e => e.GetFullPath() == skinMods[i]);
            // Only the first model that matches an entry is considered. When that model has no
            // sounds, the search moves on to the next modification in use.
            if (skinModsWithSounds.Count > 0 && skinModsWithSounds[0].SkinSounds.Count > 0)
                return skinModsWithSounds[0].SkinSounds.GetRandomElement();
        }
        // This is reached when no modification in use has sounds, including when none is in use.
        return SkinSounds.GetRandomElement();
    }
}
