/*
 * Loads the game data into a fresh, uniquely named temporary folder and checks three things. Every
 * model link resolves. A saved player reloads to the same values and saves back to the same text.
 * A shared progress file written by another device merges with the local player by keeping the
 * better value of each field. Each test starts from FreshPlayer, which resets the engine and
 * points the data path at the new folder before the first Load.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class DataTests
{
    /// <summary>
    /// These are the data groups that the link check walks. A group missing from this list is not
    /// checked.
    /// </summary>
    static readonly string[] Groups = { "Settings", "Items", "Shop", "Quests", "BotPresets", "Tutorial", "Achievements", "Player", "Inventory" };

    /// <summary>
    /// The GUID in the folder name gives each call an empty data folder, so no save file from
    /// another test is read. The path is set before Load, since Load reads and writes under it.
    /// </summary>
    static PlayersManager FreshPlayer()
    {
        EngineHost.Reset();
        EngineHost.PersistentDataPath = Path.Combine(Path.GetTempPath(), "ninja-data-tests-" + System.Guid.NewGuid().ToString("N"));
        GameHost.ForgetLastWorld();
        PlayersManager players = new PlayersManager();
        players.Load();
        return players;
    }

    [Fact]
    public void DataLoadsWithEveryLinkResolved()
    {
        FreshPlayer();
        CurrentGameState data = CurrentGameState.Instance;
        int nodes = 0;
        foreach (string group in Groups)
        {
            foreach (DataNode node in data.GetAllModelsInGroup<DataNode>(group))
            {
                nodes++;
                // On failure the message names both the node and the path it points to.
                foreach (IModelLink link in node.GetLinks())
                    Assert.True(data.GetModel(link.GetLinkPath()) != null, node.GetFullPath() + " links to " + link.GetLinkPath());
            }
        }
        // The node count guards against an empty walk, in which the link check above would pass
        // with nothing checked.
        Assert.True(nodes > 50);
        ProductShopModel shop = data.GetModel<ProductShopModel>(ProductShopModel.Path);
        Assert.All(shop.Categories, c => Assert.All(c.Items, i => Assert.NotNull(i.AssignedItemModel.Model)));
        Assert.True(shop.Categories.Find(c => c.CategoryID == "PremiumCoins").Items.Count >= 3);
        Assert.NotNull(shop.GetProduct("StartPack"));
        Assert.NotNull(data.GetModel<SkinModel>("Items.Skins.default"));
        Assert.NotNull(data.GetModel<ChestIncubatorModel>("Items.ChestIncubator.SlotAny"));
        Assert.Contains(data.GetAllModelsInGroup<QuestModel>("Quests"), q => !q.IsTutorialQuest && !q.IsPVPQuest);
        Assert.Equal("default", data.GetModel<InventoryModel>(InventoryModel.Path).Skins[0].Model.Name);
    }

    [Fact]
    public void SavedPlayerReloadsEqual()
    {
        PlayersManager players = FreshPlayer();
        CurrentGameState data = CurrentGameState.Instance;
        data.GetModel<PlayerInfoModel>("Player.PlayerInfo").Gold = 777;
        data.GetModel<InventoryModel>(InventoryModel.Path).AddInventoryItem(data.GetModel<ItemModel>("Items.Chests.Rare"), 1);
        data.GetModel<SkinModel>("Items.Skins.default").GetData().AddBonus(new BonusInventoryItem(data.GetModel<ItemModel>("Items.Bonuses.IceBall"), 1), 0);
        data.GetModel<QuestModel>("Quests.Combo10").Inc();
        data.GenericDataStorage.AddData(RateMeData.DataTypeName, new RateMeData());
        OptionsData.Instance.MusicEnabled = false;
        // The save file is read right after the pause, so pausing is the step that writes it. The
        // five changes above are then all on disk.
        EngineHost.Pause(true);
        string saved = File.ReadAllText(PlayersManager.SaveFile);

        // Resetting drops the in-memory state, so the next Load has to rebuild everything from the
        // file.
        CurrentGameState.Reset();
        players.Load();
        data = CurrentGameState.Instance;
        Assert.Equal(777, data.GetModel<PlayerInfoModel>("Player.PlayerInfo").Gold);
        Assert.Equal("Rare", data.GetModel<InventoryModel>(InventoryModel.Path).Chests[0].Model.Name);
        Assert.Equal("IceBall", data.GetModel<SkinModel>("Items.Skins.default").GetData().Bonuses[0].Model.Name);
        Assert.False(OptionsData.Instance.MusicEnabled);
        // Saving the reloaded state must give the same text byte for byte, which shows that load
        // and save lose and reorder nothing.
        players.Save();
        Assert.Equal(saved, File.ReadAllText(PlayersManager.SaveFile));
    }

    [Fact]
    public void SharedProgressMergeKeepsTheBetterValues()
    {
        FreshPlayer();
        PlayerInfoModel info = PlayerController.Instance.PlayerInfo;
        // Another device left the shared copy (a copy this device wrote last is started anew from the local state).
        string file = new SyncProgressAlgorithm(null).SharedFile;
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        // Shared values are TopScores 120, TopNetScores 1500 and tutorial done. Local values are
        // MaxScore 90, Elo 1600 and tutorial not done. The merge must give 120 (greater than 90)
        // and 1600 (greater than 1500) on both sides, with the tutorial done on both.
        File.WriteAllText(file, Serialization.SerializeBSONToData(new SharedProgress { TopScores = 120, TopNetScores = 1500, TutorialCompleted = true }));
        info.MaxScore = 90;
        info.EloScore = 1600;
        info.TutorialCompleted = false;
        bool saved = false;
        SyncProgressAlgorithm sync = new SyncProgressAlgorithm(ok => saved = ok);
        sync.Run();
        SharedProgress shared = Serialization.DeSerializeBSONFromData<SharedProgress>(File.ReadAllText(sync.SharedFile));
        Assert.True(saved);
        Assert.Equal(new[] { 120, 1600 }, new[] { info.MaxScore, info.EloScore });
        Assert.Equal(new[] { 120, 1600 }, new[] { shared.TopScores, shared.TopNetScores });
        Assert.True(info.TutorialCompleted && shared.TutorialCompleted);
    }
}
