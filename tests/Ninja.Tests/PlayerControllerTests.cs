/*
 * Drives PlayerController against freshly loaded game data: a chest timed in an incubator slot,
 * shop products and store purchases with their restore, skin parts switched on and off, an
 * achievement counter, and the daily quest rotation. Each test first calls Fresh, which loads a
 * new player into its own temporary folder and returns the PlayerController singleton. The asserts
 * then read models through CurrentGameState.Instance. Several expected numbers (prices, rewards,
 * counts) come from the loaded game data.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class PlayerControllerTests
{
    /// <summary>
    /// Same set-up order as DataTests: reset, a unique data folder, then Load. The PlayersManager
    /// itself is not kept, because the test works through the PlayerController.Instance that the
    /// load leaves in place.
    /// </summary>
    static PlayerController Fresh()
    {
        EngineHost.Reset();
        EngineHost.PersistentDataPath = Path.Combine(Path.GetTempPath(), "ninja-player-tests-" + Guid.NewGuid().ToString("N"));
        GameHost.ForgetLastWorld();
        new PlayersManager().Load();
        return PlayerController.Instance;
    }

    static T Model<T>(string path) where T : DataNode
    {
        return CurrentGameState.Instance.GetModel<T>(path);
    }

    [Fact]
    public void ChestInASlotOpensAfterItsTimeAndGivesItsItems()
    {
        PlayerController player = Fresh();
        InventoryModel inventory = player.Inventory;
        inventory.AddInventoryItem(player.GetRandomChest(ItemQualityTypes.Rare));
        // Moving the chest empties the chest list. The inventory then reports -1 for slot 0, the
        // value this test expects while a chest sits in that slot.
        player.MoveLastBoughtChestIntoIncubator(0);
        Assert.Empty(inventory.Chests);
        Assert.Equal(-1, inventory.GetIncubatorCountBySlot(0));

        ChestIncubatorData slot = player.PlayerInfo.GetIncubatorDataBySlotNumber(0);
        ChestSettingsModel chest = Model<ChestSettingsModel>(slot.Chest);
        Assert.Equal("Rare", chest.Name);
        // Right after the chest is placed, almost no time has passed, so the hours left must be
        // within 0.01 of the chest's full Hours.
        Assert.True(ChestIncubatorWidget.GetHoursForReady(chest, slot) > chest.Hours - 0.01f);
        // MoveTime takes seconds: for a chest of 4 hours that is 4 * 3600 = 14400, after which
        // nothing is left to wait.
        slot.MoveTime(chest.Hours * 3600);
        Assert.Equal(0f, ChestIncubatorWidget.GetHoursForReady(chest, slot));

        // One item comes back for each prize. The test adds them itself before
        // UseChestInIncubator, which then leaves the slot's Chest empty.
        List<InventoryModel.Item> items = player.GetChestItemsFromIncubator(0);
        Assert.Equal(chest.Prizes.Count, items.Count);
        items.ForEach(inventory.AddInventoryItem);
        player.UseChestInIncubator(0);
        Assert.All(items, item => Assert.True(inventory.ContainsItemByModel(item.Model)));
        Assert.Equal(string.Empty, player.PlayerInfo.GetIncubatorDataBySlotNumber(0).Chest);
    }

    [Fact]
    public void ProductsGrantWhatTheySay()
    {
        PlayerController player = Fresh();
        PlayerInfoModel info = player.PlayerInfo;
        InventoryModel inventory = player.Inventory;
        int gold = info.Gold, crystals = info.Crystals;
        ProductShopModel.Item startPack = player.ProductsShop.GetProduct("StartPack");
        // The start pack grants 1000 gold, 100 crystals and three chest slots of the any kind, and
        // the pack's own item goes into the inventory.
        player.ApplyShopItem(startPack);
        Assert.Equal(gold + 1000, info.Gold);
        Assert.Equal(crystals + 100, info.Crystals);
        Assert.Equal(3, inventory.ChestSlotAny.Count);
        Assert.True(inventory.ContainsItemByModel(startPack.AssignedItemModel.Model));

        ProductShopModel.Item rareChest = player.ProductsShop.GetProduct("chest_rare");
        Assert.True(info.PayIngameCurrencyForItem(rareChest));
        player.ApplyShopItem(rareChest);
        // Starting from c crystals, the start pack gives c + 100. Paying for the rare chest leaves
        // c + 70, so in this data the chest costs 30 crystals.
        Assert.Equal(crystals + 70, info.Crystals);
        Assert.Equal("Rare", inventory.Chests[0].Model.Name);

        // After slot 1 is raised to 3, the inventory no longer holds its any-slot entry
        // (ChestSlotAny becomes null).
        player.IncreaseIncubatorSlotCount(1, 3);
        Assert.Equal(3, inventory.GetIncubatorCountBySlot(1));
        Assert.Null(inventory.ChestSlotAny);

        player.ApplyShopItem(player.ProductsShop.GetProduct("defaultSlot"));
        Assert.Equal(1, Model<SkinModel>("Items.Skins.default").GetData().BonusSlotsCount);

        // The next purchase is approved before Buy. Two frames then run before the check, so the
        // skin is granted during the frame updates and not inside Buy.
        ProductsManager store = InstancesManager.ProductsManager;
        store.LoadStore(0.99m, "$");
        store.ApproveNextPurchase();
        store.Buy(store.GetProduct("ronin"));
        EngineHost.RunFrame(0.1f);
        EngineHost.RunFrame(0.1f);
        Assert.True(inventory.IsSkinOpened("ronin"));

        // Reloading from disk shows ronin unopened, so the grant was never saved.
        // RestorePurchases, again followed by two frames, brings it back.
        CurrentGameState.Reset();
        new PlayersManager().Load();
        Assert.False(player.Inventory.IsSkinOpened("ronin"));
        player.RestorePurchases();
        EngineHost.RunFrame(0.1f);
        EngineHost.RunFrame(0.1f);
        Assert.True(player.Inventory.IsSkinOpened("ronin"));
    }

    [Fact]
    public void SkinPartSwitchedOnDisplacesThePartInItsPlace()
    {
        PlayerController player = Fresh();
        SkinData data = Model<SkinModel>("Items.Skins.default").GetData();
        string red = "Items.SkinModification.default.head_red", mask = "Items.SkinModification.default.head_mask";
        string gold = "Items.SkinModification.default.weapon_gold";
        // Red head and gold weapon occupy different places, so switching either on displaces
        // nothing. The mask takes the head place and returns red as displaced.
        Assert.Empty(player.OnOffSkinModification(data, Model<SkinModificationModel>(red)));
        Assert.Empty(player.OnOffSkinModification(data, Model<SkinModificationModel>(gold)));
        Assert.Equal(new List<string> { red }, player.OnOffSkinModification(data, Model<SkinModificationModel>(mask)));
        // The used list keeps only what is on (gold, mask), while the history keeps every part
        // switched on, in order (red, gold, mask).
        Assert.Equal(new List<string> { gold, mask }, data.UsedSkinModifications);
        Assert.Equal(new List<string> { red, gold, mask }, data.UsedSkinModificationsHistory);
        // head_default displaces the mask. Switching gold a second time turns it off and returns
        // it. The used list ends empty, so head_default itself is not listed as used.
        Assert.Equal(new List<string> { mask }, player.OnOffSkinModification(data, Model<SkinModificationModel>("Items.SkinModification.default.head_default")));
        Assert.Equal(new List<string> { gold }, player.OnOffSkinModification(data, Model<SkinModificationModel>(gold)));
        Assert.Empty(data.UsedSkinModifications);
    }

    [Fact]
    public void AchievementCountsUpToItsReward()
    {
        Fresh();
        AchievementsController achievements = AchievementsController.Instance;
        AchieveCounterData combo = achievements.GetAchieveData<AchieveCounterData>(AchievementTypes.MasterCombo);
        // The first MasterCombo target is 5: adding 3 leaves it open and adding 2 more reaches 5.
        // InitValue then starts the next stage at 0 with target 20.
        Assert.Equal(5, combo.GetSettingsValue());
        achievements.DoForAchieve<AchieveCounterData>(AchievementTypes.MasterCombo, d => d.AddValue(3));
        Assert.False(combo.IsDone());
        achievements.DoForAchieve<AchieveCounterData>(AchievementTypes.MasterCombo, d => d.AddValue(2));
        Assert.True(combo.IsDone());
        Assert.True(combo.Settings.IsCrystals);
        Assert.InRange(combo.GetCurrentReward(), 2, 5);
        combo.InitValue();
        Assert.Equal(0, combo.GetValue());
        Assert.Equal(20, combo.GetSettingsValue());

        // The achievement is looked up here by its string name and reported done after 3, so in
        // this data the KillBomb target is at most 3.
        achievements.DoForAchieve<AchieveCounterData>("KillBomb", d => d.AddValue(3));
        Assert.True(achievements.GetAchieveData<AchieveCounterData>(AchievementTypes.KillBomb).IsDone());
    }

    [Fact]
    public void FinishedDailyQuestPaysAndANewOneComesAfterTheInterval()
    {
        PlayerController player = Fresh();
        QuestController quests = new QuestController();
        // A fresh player starts with two current quests, and the next one is due more than 5.9
        // hours ahead.
        Assert.Equal(2, quests.CurrentQuests.Count);
        Assert.True(quests.GetRemainingTimeForNextQuest() > TimeSpan.FromHours(5.9));

        // The chosen quest is neither a tutorial nor a PvP quest and is not already current, so
        // adding it makes three.
        EventCounterQuestModel quest = CurrentGameState.Instance.GetAllModelsInGroup<EventCounterQuestModel>(QuestController.QuestsGroup)
            .Find(q => !q.IsTutorialQuest && !q.IsPVPQuest && !quests.CurrentQuests.Contains(q));
        quests.AddQuest(quest);
        // Each Notify with the quest's event name counts one step, so TargetNumber calls complete
        // it.
        for (int i = 0; i < quest.TargetNumber; i++)
            quests.Notify(quest.EventName);
        Assert.True(quest.IsDone());
        int gold = player.PlayerInfo.Gold, reward = quest.GetCurrentReward();
        Assert.InRange(reward, quest.MinAchieveReward, quest.MaxAchieveReward);
        // The test adds the reward itself. Gold is exactly gold + reward after RemoveQuest, so
        // removing a quest pays nothing of its own.
        player.PlayerInfo.Gold += reward;
        quests.RemoveQuest(quest);
        Assert.Equal(gold + reward, player.PlayerInfo.Gold);
        Assert.Equal(2, quests.CurrentQuests.Count);

        CurrentDayQuestData day = CurrentGameState.Instance.GenericDataStorage.GetData<CurrentDayQuestData>(CurrentDayQuestData.DataTypeName);
        // Moving the day's start back 6 hours makes the interval look elapsed. A new controller
        // then adds a third quest, again neither tutorial nor PvP.
        day.DateStarted -= TimeSpan.FromHours(6);
        quests = new QuestController();
        Assert.Equal(3, quests.CurrentQuests.Count);
        QuestModel added = quests.CurrentQuests[2];
        Assert.False(added.IsTutorialQuest || added.IsPVPQuest);
    }
}
