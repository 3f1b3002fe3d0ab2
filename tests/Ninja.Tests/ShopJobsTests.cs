/*
 * Tests the shop, the currency top-up and the chest slots, driven from the main menu through
 * GameHost. Boot builds the save as a JObject with gold, crystals, inventory lists and an optional
 * chest that started incubating some hours ago. It first sets EngineHost.PersistentDataPath to a
 * fresh temp folder, then writes the save to PlayersManager.SaveFile and boots from that folder.
 * Tests tap and drag shop cards and slots by their scene paths, then check the purse and inventory
 * on PlayerController, with Shows reading visible labels and IsOpen reading window state.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

// The shop and chest jobs, played from the main menu through GameHost as the player does.
public class ShopJobsTests
{
    /// <summary>
    /// Shop cards are named by number under the grid, so Card + "5" is card 5.
    /// </summary>
    const string Root = "Level/UIRoot/", Menu = Root + "MainMenuWindow/", Card = Root + "ShopWindow/ShopPanel/ItemsScroll/Grid/";
    /// <summary>
    /// The second slot has the same clone name as the first, so the host's path gets a #2 suffix.
    /// </summary>
    const string Slot1 = Menu + "Chests/Grid/IncubatorTemplate(Clone)", Slot2 = Slot1 + "#2";
    const string Chooser = Root + "ChooseChestToSlotWindow/Chests/ChestsPanel/", Popup = Root + "ChestPopup/", Opening = Root + "OpenChestWindow/";

    /// <summary>
    /// xUnit makes a new class instance for each test, so each test gets its own host.
    /// </summary>
    readonly GameHost host = new GameHost(new StringWriter());

    static PlayerController Player { get { return PlayerController.Instance; } }

    // A save whose tutorial is done, with this purse, these inventory lists (JSON members; the default skin and the
    // endless slot 1 are added) and a chest put into slot 1 the given hours ago; boots into the main menu.
    void Boot(int gold, int crystals, string inventory = "", string chest = null, double hoursAgo = 0)
    {
        string data = Path.Combine(Path.GetTempPath(), "ninja-shop-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(data);
        EngineHost.PersistentDataPath = data;
        // The gold sits in a nested currency object; crystals are a plain number.
        var info = new JObject { ["TutorialCompleted"] = true, ["currency"] = new JObject { ["currency"] = gold }, ["crystals"] = crystals };
        if (chest != null)
            info["ChestIncubators"] = new JArray(new JObject { ["Chest"] = chest, ["LastTime"] = DateTime.Now.AddHours(-hoursAgo), ["SlotNumber"] = 0 });
        // inventory is wrapped in braces, so it must be empty or comma-separated JSON members.
        // Json.NET also accepts the single quotes the tests use.
        var items = JObject.Parse("{" + inventory + "}");
        // The skin list is always replaced with just the default skin.
        items["Skin"] = JArray.Parse("[ { 'ItemName': 'Items.Skins.default', 'Count': 1 } ]");
        // Reuses a ChestIncubator list the caller passed, or adds an empty one.
        var incubators = (JArray)(items["ChestIncubator"] ?? (items["ChestIncubator"] = new JArray()));
        // The first slot's incubator goes in front of any others, with count -1.
        incubators.Insert(0, JObject.Parse("{ 'ItemName': 'Items.ChestIncubator.Slot1', 'Count': -1 }"));
        var save = new JObject { ["Nodes"] = new JObject { [PlayerController.PlayerInfoPath] = info,
            ["Inventory.Inventory"] = new JObject { ["InventoryItems"] = items } } };
        File.WriteAllText(PlayersManager.SaveFile, save.ToString());
        host.Boot(data);
        host.Wait(3);
    }

    bool Shows(string path, string text)
    {
        // Needs an exact, whole label line, path = "text".
        return host.Show().Contains(path + " = \"" + text + "\"");
    }

    static bool IsOpen(string window)
    {
        GameObject go = EngineHost.Find(Root + window);
        return go != null && go.activeInHierarchy;
    }

    [Fact]
    public void ShopSellsForCrystalsAndLeavesAStorePricedPackUnpaid()
    {
        Boot(100, 50);
        Assert.True(host.Tap(Menu + "Currencies/PlusButton"));
        host.Wait(1);
        host.Drag(Card + "1", Card + "13");
        // Drags between cards before each buy, which moves the scroll.
        host.Wait(1);
        Assert.True(host.Tap(Card + "1/BuyButton"));
        host.Drag(Card + "5", Card + "1");
        host.Wait(1);
        Assert.True(host.Tap(Card + "5/BuyButton"));
        host.Wait(3);
        // The two purchases take 40 of the 50 crystals.
        Assert.Equal(10, Player.PlayerInfo.Crystals);
        Assert.Equal("Items.Chests.Simple", Player.Inventory.Chests.Single().ItemName);
        // Card 5's purchase leaves three general slot incubators.
        Assert.Equal(3, Player.Inventory.ChestSlotAny.Count);
        Assert.True(Shows(Root + "ShopWindow/Currencies/Crystals/Count", "10"));

        // Once the store has loaded a price, card 13 is a store-priced pack, and buying it must
        // change neither crystals nor gold.
        InstancesManager.ProductsManager.LoadStore(0.99m, "$");
        host.Drag(Card + "13", Card + "5");
        host.Wait(1);
        Assert.True(host.Tap(Card + "13/BuyButton"));
        host.Wait(3);
        Assert.Equal(10, Player.PlayerInfo.Crystals);
        Assert.Equal(100, Player.PlayerInfo.Gold);
    }

    [Fact]
    public void ShortOfGoldTheTopUpWindowSellsCoinsForCrystals()
    {
        // No gold, 200 crystals, and a simple chest that has just started in slot 1.
        Boot(0, 200, "", "Items.Chests.Simple");
        host.Tap(Slot1);
        host.Wait(1);
        // Speeding up with no gold opens the top-up window instead.
        Assert.True(host.Tap(Popup + "FasterButton"));
        host.Wait(1);
        Assert.True(IsOpen("MoneyWindow"));
        Assert.Equal(0, Player.PlayerInfo.Gold);

        Assert.True(host.Tap(Root + "MoneyWindow/Window/Grid/ItemTemplate(Clone)/BuyButton"));
        host.Wait(1);
        Assert.False(IsOpen("MoneyWindow"));
        int gold = Player.PlayerInfo.Gold;
        // The coin pack gives at least 500 gold for at most 10 crystals.
        Assert.True(gold >= 500 && Player.PlayerInfo.Crystals <= 190);
        host.Tap(Popup + "FasterButton");
        // One speed-up costs 50 gold.
        Assert.Equal(gold - 50, Player.PlayerInfo.Gold);
    }

    [Fact]
    public void ChestCardShowsItsDropOdds()
    {
        Boot(100, 20);
        host.Tap(Menu + "Currencies/PlusButton");
        host.Wait(1);
        Assert.True(host.Tap(Card + "2/InformationButton"));
        host.Wait(1);
        // The three odds add up to 100%.
        Assert.True(Shows(Root + "ProbabilitiesWindow/Message", "Chances: common 50%, rare 46.67%, legendary 3.33%"));
    }

    [Fact]
    public void ChooserPutsAChestAndIncubatorsIntoSlots()
    {
        Boot(100, 200, "'ChestIncubator': [ { 'ItemName': 'Items.ChestIncubator.SlotAny', 'Count': 2 } ], " +
            "'Chest': [ { 'ItemName': 'Items.Chests.Simple', 'Count': 1 }, { 'ItemName': 'Items.Chests.Rare', 'Count': 1 } ]");
        host.Tap(Slot1);
        host.Wait(1);
        // OK puts the first chest in the list (Simple) into slot 1; the Rare one stays in the
        // inventory.
        Assert.True(host.Tap(Chooser + "OkButton"));
        host.Wait(1);
        Assert.Equal("Items.Chests.Simple", Player.PlayerInfo.GetIncubatorDataBySlotNumber(0).Chest);
        Assert.Equal("Items.Chests.Rare", Player.Inventory.Chests.Single().ItemName);
        Assert.True(Shows(Slot1 + "/Time/Table/Label", "2h"));

        host.Tap(Slot2);
        host.Wait(1);
        // All moves both general incubators into slot 2.
        Assert.True(host.Tap(Chooser + "AllButton"));
        host.Wait(1);
        Assert.Equal(2, Player.Inventory.GetIncubatorCountBySlot(1));
        // With none left, the general incubator entry becomes null rather than empty.
        Assert.Null(Player.Inventory.ChestSlotAny);
        Assert.True(Shows(Slot2 + "/Empty/Count", "2"));
    }

    [Fact]
    public void ChestAndIncubatorsBoughtForEmptySlotsLandInThem()
    {
        Boot(100, 200);
        host.Tap(Slot1);
        host.Wait(1);
        // Buying from an empty slot puts the chest straight into the slot and closes the shop.
        Assert.True(host.Tap(Card + "1/BuyButton"));
        host.Wait(1);
        Assert.False(IsOpen("ShopWindow"));
        Assert.Equal("Items.Chests.Simple", Player.PlayerInfo.GetIncubatorDataBySlotNumber(0).Chest);
        Assert.Empty(Player.Inventory.Chests);

        host.Tap(Slot2);
        host.Wait(1);
        Assert.True(host.Tap(Card + "5/BuyButton"));
        host.Wait(1);
        Assert.False(IsOpen("ShopWindow"));
        // Card 5 gives three incubators for 40 crystals (200 → 160), all in slot 2.
        Assert.Equal(3, Player.Inventory.GetIncubatorCountBySlot(1));
        Assert.Equal(160, Player.PlayerInfo.Crystals);
    }

    [Fact]
    public void IncubatingChestSpeedsUpWithGoldAndAnAdAndOpensEarlyForCrystals()
    {
        Boot(300, 200, "", "Items.Chests.Rare");
        host.Tap(Slot1);
        host.Wait(1);
        // Four speed-ups at 50 gold each: 300 → 100.
        for (int i = 0; i < 4; i++)
            Assert.True(host.Tap(Popup + "FasterButton"));
        Assert.Equal(100, Player.PlayerInfo.Gold);
        Assert.True(Shows(Popup + "Clock/Time", "1h 20m"));
        Assert.True(host.Tap(Popup + "FasterAdsButton"));
        host.Wait(1);
        // The ad speed-up resets the speed-up counter.
        Assert.Equal(0, Player.PlayerInfo.NumFasterClicks);
        var chest = Player.PlayerInfo.GetIncubatorDataBySlotNumber(0);
        // The hours left, times 60, must be between 54 and 55 minutes.
        Assert.InRange(ChestIncubatorWidget.GetHoursForReady(CurrentGameState.Instance.GetModel<ChestSettingsModel>(chest.Chest), chest) * 60, 54f, 55f);

        Assert.True(host.Tap(Popup + "OpenButton"));
        host.Wait(1);
        // Opening early costs 5 crystals (200 → 195).
        Assert.Equal(195, Player.PlayerInfo.Crystals);
        Assert.True(IsOpen("OpenChestWindow"));
    }

    [Fact]
    public void ReadyChestPopsItsPrizesAndGivesThem()
    {
        // The chest started 3 hours ago, so it is ready; the save already owns the red headband.
        Boot(100, 0, "'SkinModification': [ { 'ItemName': 'Items.SkinModification.default.head_red', 'Count': 1 } ]", "Items.Chests.Simple", 3);
        UnityEngine.Random.InitState(1);
        host.Tap(Slot1);
        host.Wait(1.5f);
        // Two prizes are left to pop, and each tap on the chest takes one.
        Assert.True(Shows(Opening + "ItemCount/Count", "2"));
        host.Tap(Opening + "Chest");
        Assert.True(Shows(Opening + "ItemCount/Count", "1"));
        host.Tap(Opening + "Chest");
        host.Wait(6);
        // The ad's prize (drawn after the ad) is the owned headband again: a duplicate too.
        UnityEngine.Random.InitState(0);
        Assert.True(host.Tap(Opening + "ShowAdsButton"));
        host.Wait(10);

        OpenChestItem[] prizes = EngineHost.Find(Opening + "Prizes").GetComponentsInChildren<OpenChestItem>().Where(p => p.gameObject.activeSelf).ToArray();
        // Four prizes are shown, the ad's prize among them.
        Assert.Equal(4, prizes.Length);
        OpenChestItem adPrize = prizes.Single(p => p.IsAdsItem);
        Assert.Equal("Items.SkinModification.default.head_red", adPrize.Item.ItemName);
        Assert.True(adPrize.IsDuplicate);
        Assert.Contains(prizes, p => p.IsDuplicate && !p.IsAdsItem);
        // Each duplicate pays 50 × its quality, e.g. quality 2 pays 100.
        int duplicateGold = prizes.Where(p => p.IsDuplicate).Sum(p => 50 * (int)p.Item.Model.QualityType);
        Assert.True(host.Tap(Opening + "GetButton"));
        host.Wait(3);
        Assert.Equal(100 + duplicateGold, Player.PlayerInfo.Gold);
        Assert.All(prizes.Where(p => !p.IsDuplicate), p => Assert.True(Player.Inventory.ContainsItemByModel(p.Item.Model)));
        // Taking the prizes clears the slot's chest to an empty string.
        Assert.Equal("", Player.PlayerInfo.GetIncubatorDataBySlotNumber(0).Chest);
        Assert.False(IsOpen("OpenChestWindow"));
    }

    [Fact]
    public void ChestOpenedEarlyAndTappedEmptyAtOnceIsGivenAndItsSlotStaysEmpty()
    {
        // Started 1 hour ago, so the chest is not ready and must be opened early.
        Boot(100, 200, "", "Items.Chests.Simple", 1);
        host.Tap(Slot1);
        host.Wait(1);
        Assert.True(host.Tap(Popup + "OpenButton"));
        host.Wait(0.5f);
        // All three prizes come out before the window's own first one, due a second after it opened.
        for (int i = 0; i < 3; i++)
            Assert.True(host.Tap(Opening + "Chest"));
        Assert.True(Shows(Opening + "ItemCount/Count", "0"));
        // Eight seconds let the window finish showing its prizes before Get is tapped.
        host.Wait(8);
        Assert.True(host.Tap(Opening + "GetButton"));
        host.Wait(3);
        Assert.False(IsOpen("OpenChestWindow"));
        Assert.Equal("", Player.PlayerInfo.GetIncubatorDataBySlotNumber(0).Chest);

        // The emptied slot stays empty: the old chest's countdown no longer runs in it.
        Assert.Equal(ChestIncubatorWidget.States.NoChest, EngineHost.Find(Slot1).GetComponent<ChestIncubatorWidget>().CurState);
    }
}
