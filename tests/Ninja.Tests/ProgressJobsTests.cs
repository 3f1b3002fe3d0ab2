/*
 * Exercises single-player progress features end to end through GameHost. Each test writes a save
 * into a new temporary data folder, boots to the main menu, then taps scene paths and advances
 * simulated time with Wait before checking controllers, labels and the save file. Boot is the
 * common entry point. LoseARound and PlayARound start a round from the menu and wait for the
 * new-top window that ends it, and Achieved reads an achievement counter. Assertions read static
 * singletons such as PlayerController.Instance and QuestController.Instance, so they see whatever
 * world the latest Boot built.
 */
using System;
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

// The progress jobs run from the start: daily missions, achievements, sharing, settings, the cloud save merge.
public class ProgressJobsTests
{
    /// <summary>
    /// These are scene-hierarchy paths passed to EngineHost.Find and GameHost.Tap; NewTop is the
    /// window these tests wait for when a round ends.
    /// </summary>
    const string Menu = "Level/UIRoot/MainMenuWindow/";
    const string Taps = "Level/UIRoot/GameInterfaceWindow/Taps/";
    const string NewTop = "Level/UIRoot/NewTopValueWindow";

    static PlayerInfoModel Player { get { return PlayerController.Instance.PlayerInfo; } }

    // Boots a save with the tutorial done (plus the given nodes and generic data) into the main menu.
    static GameHost Boot(JObject nodes = null, JObject generic = null, Action<string> beforeBoot = null)
    {
        // A Guid-named folder per call keeps each test's save apart, because PersistentDataPath is
        // global and is set again on every boot.
        string data = Path.Combine(Path.GetTempPath(), "ninja-progress-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(data);
        EngineHost.PersistentDataPath = data;
        nodes = nodes ?? new JObject();
        // Reuses the caller's PlayerInfo node or adds an empty one, so TutorialCompleted is set
        // either way; a given node must be a JObject for the cast.
        JObject info = (JObject)(nodes[PlayerController.PlayerInfoPath] ?? (nodes[PlayerController.PlayerInfoPath] = new JObject()));
        info["TutorialCompleted"] = true;
        var save = new JObject { ["Nodes"] = nodes };
        // Generic data goes under Generic.data only when it is given; otherwise the save holds
        // just Nodes.
        if (generic != null)
            save["Generic"] = new JObject { ["data"] = generic };
        File.WriteAllText(PlayersManager.SaveFile, save.ToString());
        // The hook gets the data folder after the save is written and before the host boots, so
        // files it writes are there for the boot to read.
        if (beforeBoot != null)
            beforeBoot(data);
        var host = new GameHost(TextWriter.Null);
        host.Boot(data);
        // Five simulated seconds let the boot reach the main menu before the caller taps.
        host.Wait(5);
        return host;
    }

    static string Text(string path)
    {
        // A missing object or label fails with an exception rather than returning null.
        return EngineHost.Find(path).GetComponent<UILabel>().text;
    }

    // Shoots once, lets the zombies end the round, and taps the results away back to the main menu.
    static void LoseARound(GameHost host)
    {
        host.Tap(Menu + "StartNewGameButton");
        host.Wait(1);
        host.Tap(Taps + "Left");
        // Waits at most 60 seconds for the new-top window and stops early once it appears.
        for (int i = 0; i < 60 && EngineHost.Find(NewTop) == null; i++)
            host.Wait(1);
        // Taps at most five times, stopping as soon as the window is gone, in case one tap does
        // not dismiss it.
        for (int i = 0; i < 5 && EngineHost.Find(NewTop) != null; i++)
        {
            host.Tap(NewTop);
            host.Wait(1);
        }
        host.Wait(1);
    }

    [Fact]
    public void AQuestDoneInTheRoundStaysOffTheStripAfterTheNewWaveBanner()
    {
        // At 49 of 50, a single hit during the round completes Shoot50.
        var nodes = new JObject { ["Quests.Shoot50"] = new JObject { ["currentNumber"] = 49 } };
        // Starting the day now keeps a new mission from arriving during the test.
        var day = new JObject { ["$type"] = "CurrentDayQuestData", ["CurrentQuestIDs"] = new JArray("Shoot50", "Fail3"), ["DateStarted"] = DateTime.Now };
        GameHost host = Boot(nodes, new JObject { ["CurrentDayQuestData"] = day });
        host.Tap(Menu + "StartNewGameButton");
        host.Wait(1);
        Ninja.Game game = Ninja.Game.StandaloneInstance;
        GameObject strip = game.GameInterface.achieveStrip;
        Assert.True(strip.activeSelf);
        // Shoots the zombies past the death point until the second wave's banner has come and gone.
        int wave = game.WavesController.CurrentWave;
        // At most 3000 steps; the loop ends when the game ends or once the wave has advanced and
        // the new-wave banner is no longer showing.
        for (int i = 0; i < 3000 && !game.IsGameEnded && (game.WavesController.CurrentWave == wave || game.newWaveBanner.gameObject.activeSelf); i++)
        {
            Enemy e = game.enemyGenerator.Enemies.Find(x => x is RegularEnemy && x.State == EnemyState.Running && ((RegularEnemy)x).IsOverDeathPoint);
            // A tap is made only when no shell is in flight, so it aims at the zombie just picked;
            // otherwise time moves on by 0.05 s.
            if (e != null && game.gun.Shells.Count == 0)
                host.Tap(Taps + (e.transform.position.x < 0 ? "Left" : "Right"));
            else
                host.Wait(0.05f);
        }
        Assert.True(game.WavesController.CurrentWave > wave);
        Assert.True(QuestController.Instance.CurrentQuests[0].IsDone());
        Assert.False(strip.activeSelf);
    }

    // A new mission arriving while the scroll is closed, or while it is open, is listed from the table's first place.
    [Fact]
    public void MissionLinesStartAtTheTopAfterANewMissionArrives()
    {
        // Both orders run in one test, each on a freshly booted save.
        foreach (bool openWhenItComes in new[] { false, true })
        {
            // Started 6 hours less 12 seconds ago, so the next mission falls due about 12 seconds
            // after boot. That is after the 5 s boot wait plus the 2 s here, and before the later
            // 6 s wait ends.
            var day = new JObject { ["$type"] = "CurrentDayQuestData", ["CurrentQuestIDs"] = new JArray("Shoot50", "Fail3"), ["DateStarted"] = DateTime.Now.AddHours(-6).AddSeconds(12) };
            GameHost host = Boot(null, new JObject { ["CurrentDayQuestData"] = day });
            Transform table = EngineHost.Find(Menu + "DailyMissions/Missions/Table").transform;
            host.Tap(Menu + "DailyMissions/MainMenu");
            host.Wait(2);
            // Records where the first line sits while two missions are listed, before the third
            // one arrives.
            Vector3 first = table.GetChild(0).localPosition;
            if (!openWhenItComes)
            {
                host.Tap(Menu + "DailyMissions/Missions/CloseButton");
                host.Wait(6);
                // The menu badge counts three missions once the new one has come with the scroll
                // closed.
                Assert.Equal("3", Text(Menu + "DailyMissions/MainMenu/Num"));
                host.Tap(Menu + "DailyMissions/MainMenu");
            }
            host.Wait(6);
            Assert.Equal(3, table.childCount);
            Assert.Equal(first, table.GetChild(0).localPosition);
        }
    }

    [Fact]
    public void AMissionThatComesAfterTheIntervalStartsTheIntervalForTheNextOne()
    {
        // Only 6 seconds remain on the interval, so the second mission arrives during the boot
        // wait and the 8 s wait. The countdown then restarts, leaving a little under 6 hours,
        // which falls within the 5.9 to 6 range.
        var day = new JObject { ["$type"] = "CurrentDayQuestData", ["CurrentQuestIDs"] = new JArray("Shoot50"), ["DateStarted"] = DateTime.Now.AddHours(-6).AddSeconds(6) };
        GameHost host = Boot(null, new JObject { ["CurrentDayQuestData"] = day });
        host.Wait(8);
        Assert.Equal(2, QuestController.Instance.CurrentQuests.Count);
        Assert.Equal("2", Text(Menu + "DailyMissions/MainMenu/Num"));
        Assert.InRange(QuestController.Instance.GetRemainingTimeForNextQuest().TotalHours, 5.9, 6);
    }

    [Fact]
    public void DailyMissionsCountTheRoundPayWhenTappedAndANewOneComesAfterTheInterval()
    {
        // Each quest is one short of its goal, so one shot and one lost round complete both.
        var nodes = new JObject { ["Quests.Shoot50"] = new JObject { ["currentNumber"] = 49 }, ["Quests.Fail3"] = new JObject { ["currentNumber"] = 2 } };
        // Started 7 hours ago, past the interval, so a third mission is already there at boot and
        // the badge reads 3.
        var day = new JObject { ["$type"] = "CurrentDayQuestData", ["CurrentQuestIDs"] = new JArray("Shoot50", "Fail3"), ["DateStarted"] = DateTime.Now.AddHours(-7) };
        GameHost host = Boot(nodes, new JObject { ["CurrentDayQuestData"] = day });
        Assert.Equal("3", Text(Menu + "DailyMissions/MainMenu/Num"));

        LoseARound(host);
        QuestModel shoot = QuestController.Instance.CurrentQuests[0];
        Assert.Equal("Shoot50", shoot.Name);
        Assert.True(shoot.IsDone());
        Assert.True(QuestController.Instance.CurrentQuests[1].IsDone());

        host.Tap(Menu + "DailyMissions/MainMenu");
        host.Wait(2);
        // The first cloned line is the completed Shoot50 row, and its reward label reads +10.
        Assert.Equal("+10", Text(Menu + "DailyMissions/Missions/Table/LineTemplate(Clone)/Reward"));
        // Gold is read after the round, so the difference below counts only what tapping the line
        // pays.
        int gold = Player.Gold;
        Assert.True(host.Tap(Menu + "DailyMissions/Missions/Table/LineTemplate(Clone)"));
        host.Wait(3);
        Assert.InRange(Player.Gold - gold, 10, 20);
        Assert.DoesNotContain(shoot, QuestController.Instance.CurrentQuests);
        Assert.Equal("2", Text(Menu + "DailyMissions/MainMenu/Num"));
        // Claiming a mission restarts the countdown at 6 hours, and the badge drops back to 2.
        Assert.Equal("Next challenge in 6h", Text(Menu + "DailyMissions/Missions/Time"));
    }

    /// <summary>
    /// Stays at -1 if DoForAchieve does not call back for the name.
    /// </summary>
    static int Achieved(string name)
    {
        int value = -1;
        AchievementsController.Instance.DoForAchieve<AchieveCounterData>(name, d => value = d.GetValue());
        return value;
    }

    // Plays a round tapping left and right by turns for a while, then lets the zombies end it.
    static void PlayARound(GameHost host)
    {
        host.Tap(Menu + "StartNewGameButton");
        host.Wait(1);
        for (int i = 0; i < 60 && EngineHost.Find(NewTop) == null; i++)
        {
            // Alternates sides every half second for at most 60 taps. A second loop then waits up
            // to 60 more seconds for the round to end.
            host.Tap(Taps + (i % 2 == 0 ? "Left" : "Right"));
            host.Wait(0.5f);
        }
        for (int i = 0; i < 60 && EngineHost.Find(NewTop) == null; i++)
            host.Wait(1);
    }

    [Fact]
    public void AchievementsCountTheRoundAndTheGameServiceConnects()
    {
        GameHost host = Boot(new JObject { [PlayerController.PlayerInfoPath] = new JObject { ["Name"] = "Nobody" } });
        Assert.True(InstancesManager.AchievementsManager.IsConnected);
        Assert.Equal("Player", Player.Name);
        // The unique user ID comes out as Unity's device identifier.
        Assert.Equal(SystemInfo.deviceUniqueIdentifier, InstancesManager.Settings.GetUniqueUserID());

        PlayARound(host);
        // Between 30 and 60 shots, matching the up to 60 taps. Misses must be at least one and
        // fewer than the shots, and a single loss counts one fail.
        Assert.InRange(Achieved("Shoot"), 30, 60);
        Assert.InRange(Achieved("ShootFail"), 1, Achieved("Shoot") - 1);
        Assert.Equal(1, Achieved("Fail"));
    }

    [Fact]
    public void MasterComboCountsTheRoundsCombosAndPaysItsRewardWhenTapped()
    {
        GameHost host = Boot();
        // A fixed seed makes the rounds play the same way on every run.
        UnityEngine.Random.InitState(1);
        // Plays at most three rounds and stops as soon as the master-combo reward button is shown.
        for (int round = 0; round < 3 && !EngineHost.Find(Menu + "AfterCombo/MasterComboButton").activeSelf; round++)
        {
            int before = Achieved("MasterCombo");
            host.Tap(Menu + "StartNewGameButton");
            host.Wait(1);
            var scores = (NinjaScoresCalculate)Ninja.Game.StandaloneInstance.ScoreCalculate;
            // A shot a second by turns left and right makes combos.
            for (int i = 0; i < 60 && EngineHost.Find(NewTop) == null; i++)
            {
                host.Tap(Taps + (i % 2 == 0 ? "Left" : "Right"));
                host.Wait(1);
            }
            for (int i = 0; i < 5 && EngineHost.Find(NewTop) != null; i++)
            {
                host.Tap(NewTop);
                host.Wait(1);
            }
            host.Wait(3);
            Assert.True(scores.ComboSum > 0);
            // After each round the counter has grown by exactly that round's ComboSum, and the
            // menu label shows the new total.
            Assert.Equal(before + scores.ComboSum, Achieved("MasterCombo"));
            Assert.Equal(Achieved("MasterCombo").ToString(), Text(Menu + "AfterCombo/MasterComboValue"));
        }

        int crystals = Player.Crystals;
        Assert.True(host.Tap(Menu + "AfterCombo/MasterComboButton"));
        host.Wait(3);
        Assert.InRange(Player.Crystals - crystals, 2, 5);
        // Claiming pays 2 to 5 crystals, resets the counter to 0 and hides the button.
        Assert.Equal(0, Achieved("MasterCombo"));
        Assert.False(EngineHost.Find(Menu + "AfterCombo/MasterComboButton").activeSelf);
    }

    [Fact]
    public void RateMeComesAfterEnoughDeathsAndCountsAReject()
    {
        // The settings ask for 3 deaths; this round's is the third.
        GameHost host = Boot(null, new JObject { ["RateMeData"] = new JObject { ["$type"] = "RateMeData", ["DeathsCount"] = 2 } });
        LoseARound(host);
        host.Wait(3);
        Assert.True(host.Tap("Level/UIRoot/RateMeWindow/RejectButton"));
        host.Wait(1);
        Assert.Null(EngineHost.Find("Level/UIRoot/RateMeWindow"));
        RateMeData rate = CurrentGameState.Instance.GenericDataStorage.GetData<RateMeData>(RateMeData.DataTypeName);
        // A reject is counted and the death counter starts over at 0.
        Assert.Equal(1, rate.Rejects);
        Assert.Equal(0, rate.DeathsCount);
    }

    [Fact]
    public void ANewSkinIsSharedThroughTheAndroidShareCall()
    {
        const string Skins = "Level/UIRoot/ChooseSkinWindow/", Sharing = "Level/UIRoot/SharingWindow/Window/";
        // The save holds 1500 currency, so the ronin skin can be bought.
        GameHost host = Boot(new JObject { [PlayerController.PlayerInfoPath] = new JObject { ["currency"] = new JObject { ["currency"] = 1500 } } });
        // Clears the recorded Android calls, so the later check sees only this test's share call.
        AndroidDevice.Calls.Clear();
        host.Tap(Menu + "ChooseSkinButton");
        host.Wait(2);
        host.Tap(Skins + "SkinShopPanel/ItemsScroll/Grid/ronin");
        host.Wait(2);
        Assert.True(host.Tap(Skins + "SkinInfo/BuyButton"));
        host.Wait(2);
        Assert.Equal(1, Achieved("UnlockHero"));

        // The screenshot is taken under the game board, which shows again when the skin window closes.
        Assert.True(host.Tap(Skins + "ShareButton"));
        host.Tap(Skins + "BackButton");
        host.Wait(2);
        string picture = Path.Combine(Application.persistentDataPath, "NewSkinScreenshot.png");
        Assert.True(File.Exists(picture));
        Assert.True(host.Tap(Sharing + "ShareButton"));
        // The share call carries the screenshot path and a caption that starts with "My new
        // ninja!, #".
        Assert.Contains(AndroidDevice.Calls, c => c.StartsWith("NativeAPI.ShareImage(" + picture + ", My new ninja!, #"));
        Assert.True(EngineHost.Find(Sharing + "Tap").activeInHierarchy);
        host.Tap(Sharing + "CloseButton");
        host.Wait(1);
        // Closing the sharing window clears the screenshot info instance.
        Assert.Null(NewSkinScreenshotInfo.Instance);
    }

    [Fact]
    public void SettingsSwitchSoundMusicAndAutoSaveAndRestorePurchases()
    {
        const string Settings = "Level/UIRoot/SettingsWindow/";
        var restored = new System.Collections.Generic.List<string>();
        // Collects a SKU only when the handler's last flag is true; the assertion expects exactly
        // one entry, ronin, from the restore.
        Action<string, string, ProductsManager.ProductIdentity, bool> onRestored = (status, id, product, again) => { if (again) restored.Add(product.SKU); };
        Application.platform = RuntimePlatform.IPhonePlayer;
        // The handler is static, so it is removed in finally along with resetting the platform,
        // even when an assertion fails.
        ProductsManager.OnTransactionComplete += onRestored;
        try
        {
            GameHost host = Boot();
            ProductsManager store = InstancesManager.ProductsManager;
            store.LoadStore(1.99m, "$");
            store.ApproveNextPurchase();
            store.Buy(store.GetProduct("ronin"));
            host.Wait(1);
            // Removes the bought skin so that only the restore can bring it back.
            PlayerController.Instance.Inventory.RemoveInventoryItem(ItemModel.ItemType.Skin, PlayerController.Instance.Inventory.Skins.FindIndex(s => s.Model.Name == "ronin"));

            host.Tap(Menu + "SettingsButton");
            host.Wait(1);
            // Opening settings turns the scene camera off, and closing settings turns it back on.
            Assert.False(InstancesManager.SceneLayersManager.SceneCamera.gameObject.activeSelf);
            Assert.True(host.Tap(Settings + "SoundButton"));
            Assert.True(host.Tap(Settings + "MusicButton"));
            Assert.False(OptionsData.Instance.SoundEnabled);
            Assert.True(EngineHost.Find(Settings + "SoundButton/Off").activeSelf);
            Assert.True(InstancesManager.AudioManager.CurrentPlayList.CurPlaying.Reference.mute);
            Assert.True(host.Tap(Settings + "SaveButton"));
            Assert.False(Player.AutoSave);
            Assert.True(EngineHost.Find(Settings + "SaveButton/Off").activeSelf);
            Assert.True(host.Tap(Settings + "TopListButton"));
            Assert.True(host.Tap(Settings + "RestorePurchaseButton"));
            host.Wait(1);
            Assert.Equal(new[] { "ronin" }, restored);
            Assert.True(PlayerController.Instance.Inventory.IsSkinOpened("ronin"));
            host.Tap(Settings + "CloseButton");
            host.Wait(1);
            Assert.True(InstancesManager.SceneLayersManager.SceneCamera.gameObject.activeSelf);

            // Quitting writes the save; music off is stored under Options and auto-save off under
            // the PlayerInfo node.
            host.Quit();
            JObject save = JObject.Parse(File.ReadAllText(PlayersManager.SaveFile));
            Assert.False((bool)save["Options"]["MusicEnabled"]);
            Assert.False((bool)save["Nodes"][PlayerController.PlayerInfoPath]["AutoSave"]);
        }
        finally
        {
            ProductsManager.OnTransactionComplete -= onRestored;
            Application.platform = RuntimePlatform.Android;
        }
    }

    [Fact]
    public void TheCloudSaveMergesWhenTheGameServiceConnects()
    {
        string shared = null;
        // The local best score is 100 and the local rating is 1600.
        var info = new JObject { ["MaxScore"] = 100, ["eloScore"] = 1600 };
        Boot(new JObject { [PlayerController.PlayerInfoPath] = info }, null, data =>
        {
            // Another device left a better best score and a worse rating in the shared copy.
            shared = new SyncProgressAlgorithm(null).SharedFile;
            Directory.CreateDirectory(Path.GetDirectoryName(shared));
            File.WriteAllText(shared, Serialization.SerializeBSONToData(new SharedProgress { TopScores = 500, TopNetScores = 1400, TutorialCompleted = true }));
        });

        // The merge keeps the higher value of each: best score 500 from the shared copy, rating
        // 1600 from the local save. Both the shared file and the local save end up with the merged
        // values.
        Assert.Equal(500, Player.MaxScore);
        Assert.Equal(1600, Player.EloScore);
        SharedProgress merged = Serialization.DeSerializeBSONFromData<SharedProgress>(File.ReadAllText(shared));
        Assert.Equal(500, merged.TopScores);
        Assert.Equal(1600, merged.TopNetScores);
        Assert.Equal(500, (int)JObject.Parse(File.ReadAllText(PlayersManager.SaveFile))["Nodes"][PlayerController.PlayerInfoPath]["MaxScore"]);
    }
}
