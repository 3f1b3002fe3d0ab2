using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's economy over the data tree: the player's models (PlayerInfo, Inventory), what is granted
/// by the shop, chests and their incubator slots, skins and their parts, the weekly PvP chest.
/// Models are looked up in CurrentGameState.Instance on each use, so a reloaded tree is seen at once.
/// </summary>
public class PlayerController
{
    public static readonly string PlayerInfoPath = "Player.PlayerInfo";
    public static readonly string CoinsPath = "Items.Resources.Coins";
    public static readonly string CrystalsPath = "Items.Resources.Crystals";

    /// <summary>
    /// The store product that opens every skin.
    /// </summary>
    public static readonly string BuyAllSkinsSKU = "BuyAllSkins";

    /// <summary>
    /// Rounds played in this session (sent to analytics).
    /// </summary>
    public static int SingleBattlesNum;
    public static int PvpBattlesNum;

    private static PlayerController instance;

    public static PlayerController Instance
    {
        get { return instance ?? (instance = new PlayerController()); }
    }

    private PlayerController()
    {
        // Store purchases that no window grants (a skin by its PurchaseSKU, all skins) and restored
        // purchases are granted here.
        ProductsManager.OnTransactionComplete += OnTransactionComplete;
    }

    #region Models
    public PlayerInfoModel PlayerInfo
    {
        get { return CurrentGameState.Instance.GetModel<PlayerInfoModel>(PlayerInfoPath); }
    }

    public InventoryModel Inventory
    {
        get { return CurrentGameState.Instance.GetModel<InventoryModel>(InventoryModel.Path); }
    }

    public ProductShopModel ProductsShop
    {
        get { return CurrentGameState.Instance.GetModel<ProductShopModel>(ProductShopModel.Path); }
    }

    public EnemySettingsModel EnemySettings
    {
        get { return CurrentGameState.Instance.GetModel<EnemySettingsModel>(EnemySettingsModel.Path); }
    }

    public float SessionTimeInHours
    {
        get { return Time.realtimeSinceStartup / 3600f; }
    }

    /// <summary>
    /// The skin the player plays (PlayerInfo.CurrentSkinID), or the default skin when that one is missing.
    /// </summary>
    public SkinModel GetCurrentSkinModel()
    {
        return GetSkin(PlayerInfo.CurrentSkinID) ?? GetSkin("default");
    }

    private static SkinModel GetSkin(string name)
    {
        return CurrentGameState.Instance.GetModel<SkinModel>(SkinModel.Path + "." + name);
    }
    #endregion

    #region Random items
    /// <summary>
    /// A new skill item of this type, at its base value (not put in the inventory).
    /// </summary>
    public BonusInventoryItem GetBonus(BonusTypes type)
    {
        BonusItemModel model = CurrentGameState.Instance.GetAllModelsInGroup<BonusItemModel>(BonusItemModel.Path).Find(e => e.BonusType == type);
        return model != null ? new BonusInventoryItem(model, 1) : null;
    }

    /// <summary>
    /// A new chest item of this quality (of any quality when the data has none).
    /// </summary>
    public InventoryModel.Item GetRandomChest(ItemQualityTypes quality)
    {
        List<ChestSettingsModel> chests = CurrentGameState.Instance.GetAllModelsInGroup<ChestSettingsModel>(ChestSettingsModel.Path);
        List<ChestSettingsModel> ofQuality = chests.FindAll(e => e.QualityType == quality);
        ChestSettingsModel chest = Randomizer.GetRandomElement(ofQuality.Count > 0 ? ofQuality : chests);
        return chest != null ? new InventoryModel.Item(chest, 1) : null;
    }

    /// <summary>
    /// A new prize item of this quality: a skill, a skin part or a skin not owned yet, the kind drawn by the
    /// weights of the level prize settings (not put in the inventory).
    /// </summary>
    public InventoryModel.Item GetRandomItem(ItemQualityTypes quality)
    {
        LevelPrizesSettings weights = PlayerInfo.LevelSettings;
        List<KeyValuePair<List<ItemModel>, float>> kinds = new List<KeyValuePair<List<ItemModel>, float>>();
        CurrentGameState data = CurrentGameState.Instance;
        InventoryModel inventory = Inventory;
        AddKind(kinds, weights != null ? weights.SkillProbability : 1f,
            data.GetAllModelsInGroup<BonusItemModel>(BonusItemModel.Path).ConvertAll(e => (ItemModel)e), quality);
        AddKind(kinds, weights != null ? weights.SkinModificationProbability : 1f,
            data.GetAllModelsInGroup<SkinModificationModel>(SkinModificationModel.Path).FindAll(e => !e.IsDefault).ConvertAll(e => (ItemModel)e), quality);
        AddKind(kinds, weights != null ? weights.SkinProbability : 0f,
            data.GetAllModelsInGroup<SkinModel>(SkinModel.Path).FindAll(e => !inventory.IsSkinOpened(e.Name)).ConvertAll(e => (ItemModel)e), quality);
        if (kinds.Count == 0)
            return quality != ItemQualityTypes.Normal ? GetRandomItem(ItemQualityTypes.Normal) : null;
        return NewItem(Randomizer.GetRandomElement(Roll(kinds, kinds[kinds.Count - 1].Key)));
    }

    private static void AddKind(List<KeyValuePair<List<ItemModel>, float>> kinds, float weight, List<ItemModel> items, ItemQualityTypes quality)
    {
        items = items.FindAll(e => e.QualityType == quality);
        if (weight > 0 && items.Count > 0)
            kinds.Add(new KeyValuePair<List<ItemModel>, float>(items, weight));
    }

    private static InventoryModel.Item NewItem(ItemModel model)
    {
        return model.Type == ItemModel.ItemType.Bonus ? new BonusInventoryItem(model, 1) : new InventoryModel.Item(model, 1);
    }

    /// <summary>
    /// One key drawn by its weight (weights below zero count as zero); fallback when the roll falls past them all.
    /// </summary>
    private static T Roll<T>(IEnumerable<KeyValuePair<T, float>> weights, T fallback)
    {
        float total = 0;
        foreach (KeyValuePair<T, float> weight in weights)
            total += Mathf.Max(weight.Value, 0);
        float roll = Randomizer.GetRandValue(0f, total);
        foreach (KeyValuePair<T, float> weight in weights)
        {
            if (weight.Value > 0 && roll < weight.Value)
                return weight.Key;
            roll -= Mathf.Max(weight.Value, 0);
        }
        return fallback;
    }
    #endregion

    #region Chests and incubator slots
    /// <summary>
    /// Puts the inventory's chest at this index into the slot: its timer starts now and the slot's
    /// incubator loses one use (an endless one keeps -1).
    /// </summary>
    public void MoveChestIntoIncubator(int chestIndex, int slot)
    {
        InventoryModel inventory = Inventory;
        if (chestIndex < 0 || chestIndex >= inventory.Chests.Count)
            return;
        GetIncubatorData(slot).SetChestInIncubator(inventory.Chests[chestIndex].ItemName);
        InventoryModel.Item incubator = inventory.GetIncubatorItemBySlot(slot);
        if (incubator != null)
            incubator.Use();
        inventory.ReduceInventoryItemCount(ItemModel.ItemType.Chest, chestIndex, 1);
    }

    public void MoveLastBoughtChestIntoIncubator(int slot)
    {
        MoveChestIntoIncubator(Inventory.Chests.Count - 1, slot);
    }

    public void IncreaseIncubatorSlotCount(int slot)
    {
        IncreaseIncubatorSlotCount(slot, 1);
    }

    /// <summary>
    /// Moves up to count uses from the "SlotAny" incubators to the slot's incubator.
    /// </summary>
    public void IncreaseIncubatorSlotCount(int slot, int count)
    {
        InventoryModel inventory = Inventory;
        InventoryModel.Item any = inventory.ChestSlotAny;
        count = any != null ? Math.Min(count, any.Count) : 0;
        if (count <= 0)
            return;
        InventoryModel.Item incubator = inventory.GetIncubatorItemBySlot(slot);
        ChestIncubatorModel model = CurrentGameState.Instance.GetAllModelsInGroup<ChestIncubatorModel>(ChestIncubatorModel.Path)
            .Find(e => e.SlotNumber == slot && !e.UseMostEmptySlot);
        if (incubator == null ? model == null : incubator.Count < 0)
            return;
        if (incubator != null)
            incubator.AddCount(count);
        else
            inventory.AddInventoryItem(model, count);
        inventory.ReduceInventoryItemCount(ItemModel.ItemType.ChestIncubator, inventory.ChestIncubators.IndexOf(any), count);
    }

    /// <summary>
    /// The prizes of the slot's chest, one per prize of its settings, each of a quality rolled from that
    /// prize's chances. They are not given yet: the caller adds them, then calls UseChestInIncubator.
    /// </summary>
    public List<InventoryModel.Item> GetChestItemsFromIncubator(int slot)
    {
        List<InventoryModel.Item> items = new List<InventoryModel.Item>();
        ChestIncubatorData data = PlayerInfo.GetIncubatorDataBySlotNumber(slot);
        ChestSettingsModel chest = data != null ? CurrentGameState.Instance.GetModel<ChestSettingsModel>(data.Chest) : null;
        if (chest == null)
            return items;
        foreach (ChestSettingsModel.ChestPrizeItem prize in chest.Prizes)
        {
            InventoryModel.Item item = GetRandomItem(Roll(prize.QualityPossibilities, ItemQualityTypes.Normal));
            if (item != null)
                items.Add(item);
        }
        return items;
    }

    /// <summary>
    /// Empties the slot.
    /// </summary>
    public void UseChestInIncubator(int slot)
    {
        ChestIncubatorData data = PlayerInfo.GetIncubatorDataBySlotNumber(slot);
        if (data != null)
            data.RemoveSettings();
    }

    private ChestIncubatorData GetIncubatorData(int slot)
    {
        PlayerInfoModel info = PlayerInfo;
        ChestIncubatorData data = info.GetIncubatorDataBySlotNumber(slot);
        if (data == null)
        {
            data = new ChestIncubatorData { SlotNumber = slot };
            info.ChestIncubators.Add(data);
        }
        return data;
    }

    /// <summary>
    /// Claims the weekly PvP chest: WeeklyRewardItemCount prizes of the league's quality (Normal, Rare,
    /// then Legendary), and last the gold item: the given gold plus a roll between the weekly minimum and
    /// maximum. The caller gives them (the items to the inventory, the last one's count as gold).
    /// </summary>
    public List<InventoryModel.Item> UsePVPWeeklyChest(int leagueNum, int gold)
    {
        NetSettingsModel settings = CurrentGameState.Instance.GetModel<NetSettingsModel>(NetSettingsModel.Path);
        int count = settings != null ? settings.WeeklyRewardItemCount : 1;
        if (settings != null)
            gold += Randomizer.GetRandValue(settings.WeeklyRewardGoldCountMin, settings.WeeklyRewardGoldCountMax + 1);
        ItemQualityTypes quality = leagueNum <= 0 ? ItemQualityTypes.Normal : leagueNum == 1 ? ItemQualityTypes.Rare : ItemQualityTypes.Legendary;
        List<InventoryModel.Item> items = new List<InventoryModel.Item>();
        for (int i = 0; i < count; i++)
        {
            InventoryModel.Item item = GetRandomItem(quality);
            if (item != null)
                items.Add(item);
        }
        items.Add(new InventoryModel.Item(CurrentGameState.Instance.GetModel<ItemModel>(CoinsPath), gold));
        PlayerInfo.NextWeeklyChestDate = PlayerInfoModel.NullDateTime;
        return items;
    }
    #endregion

    #region Shop
    /// <summary>
    /// Gives what the product's item gives (the price is paid by the caller).
    /// </summary>
    public void ApplyShopItem(ProductShopModel.Item item)
    {
        if (item != null && item.AssignedItemModel != null && item.AssignedItemModel.Model != null)
            ApplyShopItem(item.AssignedItemModel.Model);
    }

    public void ApplyShopItem(ItemModel model)
    {
        Grant(model, 1);
    }

    /// <summary>
    /// Coins and crystals go to the player's purse, a pack gives each of its items (a consumable pack is
    /// kept in the inventory so the shop no longer offers it), a skin opens, a skill slot adds a slot to its
    /// skin, a skill is a new skill item; anything else goes to the inventory.
    /// </summary>
    private void Grant(ItemModel model, int count)
    {
        if (model == null || count == 0)
            return;
        InventoryModel inventory = Inventory;
        switch (model.Type)
        {
            case ItemModel.ItemType.Resources:
                if (model.GetFullPath() == CrystalsPath)
                    PlayerInfo.Crystals += count;
                else
                    PlayerInfo.Gold += count;
                break;
            case ItemModel.ItemType.ItemPack:
                foreach (InventoryModel.Item entry in ((ItemPackModel)model).ItemsList)
                    Grant(entry.Model ?? CurrentGameState.Instance.GetModel<ItemModel>(entry.ItemName), entry.Count * count);
                if (model.IsConsumable)
                    inventory.AddInventoryItem(model, 1);
                break;
            case ItemModel.ItemType.Skin:
                OpenSkin(model.Name);
                break;
            case ItemModel.ItemType.SkillSlot:
                SkinModel skin = CurrentGameState.Instance.GetModel<SkinModel>(((SkillSlotModel)model).SkinID);
                for (int i = 0; skin != null && i < count; i++)
                    skin.GetData().AddSlot();
                inventory.AddInventoryItem(model, 1);
                break;
            default:
                if (model.IsComposite)
                    inventory.AddInventoryItem(model, count);
                else
                    for (int i = 0; i < count; i++)
                        inventory.AddInventoryItem(NewItem(model));
                break;
        }
    }

    /// <summary>
    /// Adds the skin to the inventory (an owned skin stays as it is).
    /// </summary>
    public void OpenSkin(string skinName)
    {
        SkinModel skin = GetSkin(skinName);
        if (skin != null)
            Inventory.AddInventoryItem(skin, 1);
    }

    /// <summary>
    /// Asks the store to replay the player's past purchases; they come back through OnTransactionComplete
    /// as restored.
    /// </summary>
    public void RestorePurchases()
    {
        InstancesManager.ProductsManager.RestorePurchases();
    }

    private void OnTransactionComplete(string status, string transaction, ProductsManager.ProductIdentity product, bool restored)
    {
        if (status != ProductsManager.StatusCompleted || product == null)
            return;
        List<SkinModel> skins = CurrentGameState.Instance.GetAllModelsInGroup<SkinModel>(SkinModel.Path);
        foreach (SkinModel skin in skins)
        {
            if (product.SKU == BuyAllSkinsSKU || product.SKU == skin.PurchaseSKU)
                OpenSkin(skin.Name);
        }
    }
    #endregion

    #region Skins
    /// <summary>
    /// Switches a skin part on or off. Switching a part on takes off the parts worn in its place; switching
    /// it off (or switching on the skin's default part of that place) takes it off. The skin's views repaint
    /// (OnSkinChanged). Returns the full paths of the parts taken off.
    /// </summary>
    public List<string> OnOffSkinModification(SkinData data, SkinModificationModel model)
    {
        string path = model.GetFullPath();
        List<string> displaced = data.UsedSkinModifications.FindAll(e =>
        {
            SkinModificationModel used = CurrentGameState.Instance.GetModel<SkinModificationModel>(e);
            return e == path || used != null && used.Element == model.Element;
        });
        bool switchOn = !model.IsDefault && !displaced.Contains(path);
        data.UsedSkinModifications.RemoveAll(displaced.Contains);
        if (switchOn)
        {
            data.UsedSkinModifications.Add(path);
            if (!data.UsedSkinModificationsHistory.Contains(path))
                data.UsedSkinModificationsHistory.Add(path);
        }
        PlayerInfo.FireOnSkinChangedEvent();
        return displaced;
    }
    #endregion
}
