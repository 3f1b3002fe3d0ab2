/*
 * Static level-up settings: per-level prize lists, chest item names and probability weights.
 * GetPrizesForLevel turns the item names of every entry for a level into models from the current
 * game state and, unless the entry opts out, puts a chest item first.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;

public class LevelPrizesSettings : DataNode
{
    [JsonObject]
    public class LevelPrize
    {
        [JsonProperty]
        public int Level;

        [JsonProperty]
        public List<InventoryModel.Item> Prizes = new List<InventoryModel.Item>();

        [JsonProperty]
        public bool WithoutChest = true;
    }

    [JsonProperty] protected string GetLevelPrizeChest = String.Empty;
    [JsonProperty] protected string GetLevel5PrizeChest = String.Empty;

    /// <summary>
    /// The three default weights sum to 1.0 (0.005 + 0.2 + 0.795).
    /// </summary>
    [JsonProperty]
    public float SkinProbability = 0.005f;

    [JsonProperty]
    public float SkillProbability = 0.2f;

    [JsonProperty]
    public float SkinModificationProbability = 0.795f;

    [JsonProperty]
    public List<LevelPrize> LevelPrizes = new List<LevelPrize>();

    public static string Path = "Settings.LevelPrizesSettings";

    public LevelPrizesSettings()
    {

    }

    public LevelPrizesSettings(string str) : base(str)
    {

    }

    public override NodeStorageType StorageType
    {
        get { return NodeStorageType.AlwaysStatic; }
    }

    public List<ItemModel> GetPrizesForLevel(int lvl)
    {
        List<ItemModel> prizes = new List<ItemModel>();
        // Starts false, so a level with no entry still gets a chest; with several matching entries
        // all their prizes are added and the last entry's flag decides.
        bool withoutChest = false;
        for (int i = 0; i < LevelPrizes.Count; ++i)
        {
            if (LevelPrizes[i].Level == lvl)
            {
                withoutChest = LevelPrizes[i].WithoutChest;
                for (int j = 0; j < LevelPrizes[i].Prizes.Count; ++j)
                {
                    prizes.Add(CurrentGameState.Instance.GetModel<ItemModel>(LevelPrizes[i].Prizes[j].ItemName));
                }
            }
        }

        if (!withoutChest)
        {
            // Level 10 takes GetLevel5PrizeChest and level 7 takes GetLevelPrizeChest; the chest
            // is inserted at index 0, ahead of the prizes.
            prizes.Insert(0, CurrentGameState.Instance.GetModel<ItemModel>((lvl % 5 == 0) ? GetLevel5PrizeChest : GetLevelPrizeChest));
        }

        return prizes;
    }
}
