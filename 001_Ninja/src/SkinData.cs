/*
 * Saved state for one skin: a list of bonus slots, where empty slots hold null, plus the skin
 * modifications in use and their history. The slot list is sized by the constructor that takes a
 * count and grows through AddSlot. The slot methods index the list directly, so slot numbers must
 * be in range. GetLinks hands out the non-empty bonus items as model links.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

[JsonObject]
public class SkinData : IModelLinksProvider
{
    [JsonProperty]
    public int BonusSlotsCount;
    [JsonProperty]
    public List<string> UsedSkinModifications = new List<string>();
    [JsonProperty]
    public List<string> UsedSkinModificationsHistory = new List<string>();
    [JsonProperty]
    public List<BonusInventoryItem> Bonuses = new List<BonusInventoryItem>();

    public SkinData()
    {
    }

    public SkinData(int bonusSlotsCount)
    {
        // Empty slots are stored as null entries so that each slot keeps its index and the list
        // length equals the slot count.
        for (int i = 0; i < bonusSlotsCount; i++)
        {
            Bonuses.Add(null);
        }
    }

    public static string Path = "SkinData";

    public bool IsBonusOn(BonusTypes type)
    {
        return GetBonusModel(type) != null;
    }

    public InventoryModel.Item GetBonusModel(BonusTypes type)
    {
        // Empty slots and items whose count has dropped to zero are skipped. When several slots
        // hold the same type, the first matching slot wins.
        return Bonuses.Find(e => e != null && (e.Model as BonusItemModel).BonusType == type && e.Count > 0);
    }

    public void AddBonus(BonusInventoryItem bonus, int slotNumber)
    {
        BonusInventoryItem oldBonus = Bonuses[slotNumber];
        // Adding to an occupied slot merges into the item already there. The same item adds its
        // full value, while a different item adds 45 percent of its value: a different item worth
        // 10 raises 10 to 14.5. The slot keeps the old item in both cases.
        if (oldBonus != null)
        {
            if (oldBonus.ItemName == bonus.ItemName)
                oldBonus.Value += bonus.Value;
            else
                oldBonus.Value += bonus.Value * 0.45f;
        }
        else
            Bonuses[slotNumber] = bonus;
    }

    public void RemoveBonus(int slotIndex)
    {
        Bonuses[slotIndex] = null;
    }

    public void SwapBonuses(int slotIndex1, int slotIndex2)
    {
        BonusInventoryItem bonus1 = Bonuses[slotIndex1];
        Bonuses[slotIndex1] = Bonuses[slotIndex2];
        Bonuses[slotIndex2] = bonus1;
    }

    public List<IModelLink> GetLinks()
    {
        List<IModelLink> links = new List<IModelLink>();
        Bonuses.ForEach(e =>
        {
            if (e != null)
                links.Add(e);
        });
        return links;
    }

    public void AddSlot()
    {
        BonusSlotsCount++;
        Bonuses.Add(null);
    }

    public void OnLinked() { }
}
