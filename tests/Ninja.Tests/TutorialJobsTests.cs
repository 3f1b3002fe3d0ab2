/*
 * Plays the tutorial stages through GameHost as a player would: each test boots on a new temporary
 * folder, optionally seeded with a save of tutorial, player or inventory nodes, then taps, drags
 * and waits. Checks read tutorial stage flags from CurrentGameState, arrow messages and labels
 * from the show output, player gold and crystals, and the analytics events sent. Boot must run
 * before Restart, which quits and boots the same folder kept in the data field. Fight and
 * LoseTheRound drive rounds by looking up live RegularEnemy objects each frame and tapping the
 * matching side.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

// The tutorial jobs, played through GameHost from a first launch or a save as the player does.
public class TutorialJobsTests
{
    const string Root = "Level/UIRoot/", Menu = Root + "MainMenuWindow/", Taps = Root + "GameInterfaceWindow/Taps/";
    const string Strip = Root + "GameInterfaceWindow/Top/Strips/Achieve/", Skip = Root + "TutorialInterfaceWindow/SkipButton";
    const string Missions = Menu + "DailyMissions/Missions/Table/LineTemplate(Clone)", Slot = Menu + "Chests/Grid/IncubatorTemplate(Clone)";
    const string Skins = Root + "ChooseSkinWindow/", NewTop = Root + "NewTopValueWindow";

    /// <summary>
    /// xUnit creates a new class instance per test, so every test gets its own host and data field.
    /// </summary>
    readonly GameHost host = new GameHost(TextWriter.Null);
    /// <summary>
    /// Set by Boot and reused by Restart to reload the same save.
    /// </summary>
    string data;

    /// <summary>
    /// Read afresh on each use, so after a Restart it reflects the reloaded player.
    /// </summary>
    static PlayerInfoModel Player { get { return PlayerController.Instance.PlayerInfo; } }

    // Opens the skin window, puts the first skill in the slot and merges the second copy into it.
    string MergeTheTwoSkillsInTheSkinWindow()
    {
        Assert.True(host.Tap(Menu + "ChooseSkinButton"));
        host.Wait(3);
        string slot = Skins + "SkinInfo/BonusSlots/Grid/BonusSlotTemplate(Clone)";
        // The first shop item is dropped on the slot, then the slot is tapped before the second
        // drag, which targets the FuseToolTip's FuseArea; the "LVL 2" label confirms the merge.
        Assert.True(host.Drag(Skins + "BonusShopPanel/ItemsScroll/Grid/0", slot + "/Container"));
        host.Wait(2);
        Assert.True(host.Tap(slot));
        host.Wait(2);
        Assert.True(host.Drag(Skins + "BonusShopPanel/ItemsScroll/Grid/0", Skins + "FuseToolTip/Container/FuseArea"));
        host.Wait(2);
        Assert.Equal("LVL 2", Text(slot + "/Level"));
        return slot;
    }

    // A new data folder with the given save (none: a first launch), booted.
    void Boot(JObject nodes = null)
    {
        // PersistentDataPath is set before the write below, which targets PlayersManager.SaveFile
        // rather than a path built from data.
        data = Path.Combine(Path.GetTempPath(), "ninja-tutorial-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(data);
        EngineHost.PersistentDataPath = data;
        // With no nodes no save file is written, which gives a first launch.
        if (nodes != null)
            File.WriteAllText(PlayersManager.SaveFile, new JObject { ["Nodes"] = nodes }.ToString());
        host.Boot(data);
    }

    // Quits (the save is written) and starts the game again on the same save.
    void Restart()
    {
        host.Quit();
        host.Boot(data);
        // Five seconds give the relaunched game time to reach its first screen before the caller
        // asserts.
        host.Wait(5);
    }

    static bool Complete(string stage)
    {
        // Stage names get the "Tutorial." prefix, the same keys the tests write into seeded saves.
        return CurrentGameState.Instance.GetModel<TutorialStageModel>("Tutorial." + stage).Complete;
    }

    // The text of the active label at the path (as the show command prints it), else null.
    string Text(string path)
    {
        string line = host.Show().Find(l => l.StartsWith(path + " = \""));
        // Show prints lines as path = "text"; the substring skips the path plus the four
        // characters ` = "` and drops the closing quote, so path "A/B" with line `A/B = "x"`
        // (length 9) gives start 7, length 9 − 3 − 5 = 1, that is "x".
        return line == null ? null : line.Substring(path.Length + 4, line.Length - path.Length - 5);
    }

    // The message beside the tutorial arrow, null while no arrow shows.
    string Arrow()
    {
        return Text(Root + "TutorialArrowWindow/Table/2_Message");
    }

    static int RepeatsLeft(string hint)
    {
        // The repeats left for a hint are kept in GenericDataStorage under the hint name plus
        // ".RepeatCount".
        return CurrentGameState.Instance.GenericDataStorage.GetData<TutorialTarget_Bomb.RepeatCount>(hint + ".RepeatCount").Count;
    }

    // The player taps, every 4 frames, the side of the highest running zombie that a shuriken kills (over the death
    // line, or carrying a bomb); with miss, the side of one still shielded below the line. Stops when done.
    void Fight(float seconds, Func<bool> done, bool miss = false)
    {
        // Up to seconds × FramesPerSecond iterations, with done checked before each; only every
        // fourth iteration looks for a target, and the others wait one frame.
        for (int i = 0; i < seconds * GameHost.FramesPerSecond && !done(); i++)
        {
            // Only running zombies qualify: with miss, shielded ones without a bomb; otherwise
            // those over the tower middle point or carrying a bomb, highest y first.
            RegularEnemy target = i % 4 != 0 ? null : UnityEngine.Object.FindObjectsOfType<RegularEnemy>()
                .Where(z => z.State == EnemyState.Running && (miss
                    ? z.HasEnemyComponent(EnemyComponents.Shield) && !z.HasEnemyComponent(EnemyComponents.Bomb)
                    : z.IsTransformOverTowerMiddlePoint || z.HasEnemyComponent(EnemyComponents.Bomb)))
                .OrderByDescending(z => z.transform.position.y).FirstOrDefault();
            if (target != null)
                host.Tap(Taps + (target.transform.position.x < 0 ? "Left" : "Right"));
            else
                host.Wait(1f / GameHost.FramesPerSecond);
        }
    }

    // Stops shooting until the zombies end the round, then taps the results away to the main menu.
    void LoseTheRound()
    {
        // Polls for up to 60 seconds for the NewTopValueWindow that ends the round, then taps it
        // away and gives the menu time to return.
        for (int i = 0; i < 60 && EngineHost.Find(NewTop) == null; i++)
            host.Wait(1);
        host.Wait(2);
        host.Tap(NewTop);
        host.Wait(4);
    }

    [Fact]
    public void FirstLaunchPlaysTheScriptedFightRestartsItOnAFailThenStartsTheFirstRound()
    {
        // No save is written, so this is a first launch that opens the scripted fight.
        Boot();
        host.Wait(2);
        // A time scale under 0.5 shows the scripted fight runs slowed down.
        Assert.True(Time.timeScale < 0.5f);
        Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<RegularEnemy>().Count(z => z.State == EnemyState.Running));
        Assert.Equal("Skip", Text(Skip + "/Label"));

        // Waits up to 120 seconds for the Fading object, then three more seconds for the fight to
        // resume.
        for (int i = 0; i < 120 && EngineHost.Find(Root + "Fading") == null; i++)
            host.Wait(1);
        host.Wait(3);
        Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<RegularEnemy>().Count(z => z.State == EnemyState.Running && z.transform.position.y < 0));

        Fight(30, () => Arrow() != null);
        Assert.Equal("Do not let the tower sink below this line", Arrow());
        host.Wait(1);
        Assert.Equal("Kill 10 zombies", Text(Strip + "Description"));
        Assert.Equal("0/10", Text(Strip + "ValueGrid/Value"));

        // The first real round ends the scripted stage after ten kills; the reward stage stays
        // open until the menu.
        Fight(120, () => Complete("01_BeforeFirstGame"));
        Assert.Equal("10/10", Text(Strip + "ValueGrid/Value"));
        Assert.False(Complete("02_GetFirstAchieveReward"));
        host.Wait(3);
        Assert.Null(EngineHost.Find(Root + "TutorialInterfaceWindow"));
        Assert.Equal("0", Text(Root + "GameInterfaceWindow/Top/Strips/Score"));
        host.Tap(Taps + "Left");
        // A done that is always false makes Fight run its full ten seconds, so the score can move.
        Fight(10, () => false);
        Assert.NotEqual("0", Text(Root + "GameInterfaceWindow/Top/Strips/Score"));

        // After the restart the game opens at the main menu, with the reward stage active.
        Restart();
        Assert.NotNull(EngineHost.Find(Root + "MainMenuWindow"));
        Assert.Null(EngineHost.Find(Root + "GameInterfaceWindow"));
        Assert.True(TutorialController.GetActive().Exists(s => s.Name == "02_GetFirstAchieveReward"));
    }

    [Fact]
    public void MenuChainLeadsFromTheFirstRewardToASkillUpgradeAndDoesNotComeBack()
    {
        // A save with only stage 01 complete starts the game at the menu part of the chain.
        Boot(new JObject { ["Tutorial.01_BeforeFirstGame"] = new JObject { ["Complete"] = true } });
        host.Wait(5);
        int gold = Player.Gold;
        // Claiming mission line #2 is expected to add 20 gold and complete the reward stage.
        Assert.True(host.Tap(Missions + "#2"));
        host.Wait(3);
        Assert.Equal(gold + 20, Player.Gold);
        Assert.True(Complete("02_GetFirstAchieveReward"));
        Assert.Equal("Start a new game", Arrow());

        Assert.True(host.Tap(Menu + "StartNewGameButton"));
        host.Wait(1);
        host.Tap(Taps + "Left");
        // A round played with a single tap is lost so the mission can be claimed again for another
        // 20 gold.
        LoseTheRound();
        Assert.Equal("+20", Text(Missions + "#2/Reward"));
        Assert.True(host.Tap(Missions + "#2"));
        host.Wait(3);
        Assert.Equal(gold + 40, Player.Gold);
        Assert.Equal("Buy a chest in the shop", Arrow());

        int crystals = Player.Crystals;
        Assert.True(host.Tap(Menu + "Currencies/PlusButton"));
        host.Wait(3);
        Assert.True(host.Tap(Root + "ShopWindow/ShopPanel/ItemsScroll/Grid/1/BuyButton"));
        host.Wait(3);
        // The chest bought from shop row 1 is expected to cost 10 crystals.
        Assert.Equal(crystals - 10, Player.Crystals);
        Assert.Equal("Put the chest in a slot to open it", Arrow());

        Assert.True(host.Tap(Slot));
        host.Wait(2);
        Assert.True(host.Tap(Root + "ChooseChestToSlotWindow/Chests/ChestsPanel/OkButton"));
        host.Wait(1);
        Assert.Equal("0m 5s", Text(Slot + "/Time/Table/Label"));
        Thread.Sleep(5200); // the incubator counts on the device's clock
        host.Wait(1);
        Assert.Equal("Open!", Text(Slot + "/Time/Table/Label"));
        Assert.Equal("Open the chest and get your skills", Arrow());

        Assert.True(host.Tap(Slot));
        host.Wait(2);
        // The two chest taps are not checked; only the GetButton tap that follows must succeed.
        host.Tap(Root + "OpenChestWindow/Chest");
        host.Wait(2);
        host.Tap(Root + "OpenChestWindow/Chest");
        host.Wait(2);
        Assert.True(host.Tap(Root + "OpenChestWindow/GetButton"));
        host.Wait(2);
        Assert.Equal(2, PlayerController.Instance.Inventory.Bonuses.Count(b => b.ItemName == "Items.Bonuses.IceBall"));
        Assert.Equal("Upgrade a skill", Arrow());

        MergeTheTwoSkillsInTheSkinWindow();
        Assert.True(host.Tap(Skins + "BackButton"));
        host.Wait(3);
        Assert.True(Player.TutorialCompleted);
        Assert.NotNull(EngineHost.Find(Root + "MainMenuWindow"));

        Restart();
        Assert.Null(EngineHost.Find(Root + "TutorialInterfaceWindow"));
        Assert.Null(Arrow());
        // After the restart the merged IceBall keeps value 2 on the current skin, so the upgrade
        // was saved.
        Assert.Equal(2f, ((BonusInventoryItem)PlayerController.Instance.GetCurrentSkinModel().GetData().GetBonusModel(BonusTypes.IceBall)).Value);
    }

    [Fact]
    public void InRoundHintsShowWhenTheirMomentComesAndEndAfterTheirRepeats()
    {
        // The tutorial is marked done, so only the in-round hints remain to show.
        Boot(new JObject { [PlayerController.PlayerInfoPath] = new JObject { ["TutorialCompleted"] = true } });
        host.Wait(5);
        for (int round = 1; round <= 2; round++)
        {
            Assert.True(host.Tap(Menu + "StartNewGameButton"));
            host.Wait(1);
            host.Tap(Taps + "Left");
            if (round == 1)
            {
                // Shooting shielded zombies below the line makes misses happen, which brings up
                // the three-miss hint.
                Fight(10, () => Arrow() != null, true);
                Assert.Equal("Three misses and the tower sinks!", Arrow());
                host.Wait(0.2f);
                Assert.True(Time.timeScale < 1f);
            }
            Fight(60, () => Arrow() == "Shoot the bomb before it blows up");
            Assert.Equal(2, Ninja.Game.StandaloneInstance.WavesController.CurrentWave);
            // Waiting on the real clock lets the bomb hint count as shown before it is fought
            // away.
            Thread.Sleep(1100); // the hint counts only when shown for its shortest time, on the device's clock
            Fight(10, () => Arrow() == null);
            // Each round uses one repeat: 1 left after round 1, 0 after round 2.
            Assert.Equal(2 - round, RepeatsLeft("TutorialTarget_Bomb"));
            Fight(60, () => Arrow() == "Do not let the tower sink below this line", true);
            Assert.Equal("Do not let the tower sink below this line", Arrow());
            Assert.True(Ninja.Game.StandaloneInstance.tower.IsFalling);
            LoseTheRound();
            // The tower-fall hint completes only at the end of the second round.
            Assert.Equal(round == 2, Complete("TowerFall"));
        }
        Assert.True(Complete("Bomb"));
        Assert.False(Complete("3Miss"));
        Assert.True(host.Tap(Menu + "StartNewGameButton"));
        host.Wait(1);
        // The three-miss stage is expected to complete as soon as the third round starts, so its
        // hint no longer shows.
        Assert.True(Complete("3Miss"));
        Fight(10, () => Arrow() != null, true);
        Assert.NotEqual("Three misses and the tower sinks!", Arrow());

        Restart();
        Assert.True(Complete("Bomb") && Complete("3Miss") && Complete("TowerFall"));
        // Stages whose moments never came in these rounds stay incomplete.
        Assert.False(Complete("Blackspot") || Complete("Poison"));
    }

    [Fact]
    public void SkipEndsTheFightForTheFirstRoundThenTheMenuChainWithItsReward()
    {
        Boot();
        host.Wait(2);
        Assert.Null(EngineHost.Find(Root + "TutorialInterfaceWindow/NextButton"));
        // In the scripted fight Skip ends only the first stage and leaves the round running with
        // score 0.
        Assert.True(host.Tap(Skip));
        host.Wait(3);
        Assert.True(Complete("01_BeforeFirstGame"));
        Assert.False(Complete("02_GetFirstAchieveReward"));
        Assert.Null(EngineHost.Find(Root + "TutorialInterfaceWindow"));
        Assert.Equal("0", Text(Root + "GameInterfaceWindow/Top/Strips/Score"));

        Restart();
        int gold = Player.Gold;
        // A second Skip, at the menu, ends the whole chain without paying the reward; the mission
        // line still pays 20 gold afterwards.
        Assert.True(host.Tap(Skip));
        host.Wait(3);
        Assert.Equal(gold, Player.Gold);
        Assert.True(Player.TutorialCompleted);
        Assert.True(Complete("07_SkillUpgrade"));
        Assert.False(Complete("Bomb"));
        Assert.Null(Arrow());
        Assert.True(host.Tap(Menu + "DailyMissions/MainMenu"));
        host.Wait(3);
        Assert.True(host.Tap(Missions + "#2"));
        host.Wait(3);
        Assert.Equal(gold + 20, Player.Gold);
        // After the claim the #2 line no longer shows a Task label.
        Assert.Null(Text(Missions + "#2/Task"));

        Restart();
        Assert.Null(EngineHost.Find(Root + "TutorialInterfaceWindow"));
    }

    // The analytics events of the tutorial step with this name sent so far.
    static int Sent(string step)
    {
        // Counts sent events whose Params hold a "Name" equal to the step; events with a null
        // Value are skipped.
        return DevToDev.Analytics.Sent.Count(e => e.Value != null && e.Value.Params.ContainsKey("Name") && (string)e.Value.Params["Name"] == step);
    }

    static bool Shootable(bool left)
    {
        // The side test parses as (x < 0) == left, so left matches zombies at negative x.
        return UnityEngine.Object.FindObjectsOfType<RegularEnemy>().Any(z => z.State == EnemyState.Running
            && z.IsTransformOverTowerMiddlePoint && z.transform.position.x < 0 == left);
    }

    [Fact]
    public void AKillWhileTheFightsLastFadeOpensEndsTheFightOnce()
    {
        Boot();
        for (int i = 0; i < 120 && EngineHost.Find(Root + "Fading") == null; i++)
            host.Wait(1);
        host.Wait(3);
        // Fights until nine of the ten kills are counted, leaving the last one for the two-sided
        // shot below.
        Fight(150, () => Text(Strip + "ValueGrid/Value") == "9/10");
        // Waits up to 1800 frames until each side has a killable zombie, so both taps can kill.
        for (int i = 0; i < 1800 && !(Shootable(true) && Shootable(false)); i++)
            host.Wait(1f / GameHost.FramesPerSecond);
        // Two shots as fast as the ninja throws: the second kill lands while the fade after the first opens.
        host.Tap(Taps + "Left");
        host.Wait(0.3f);
        host.Tap(Taps + "Right");
        host.Wait(3);
        Assert.True(Complete("01_BeforeFirstGame"));
        // Exactly one "Step 03" event must be sent even though a second kill landed during the
        // fade.
        Assert.Equal(1, Sent("Step 03"));
    }

    [Fact]
    public void SkipWhileTheMenuComesBackAfterTheFirstGameOpensNoRewardArrow()
    {
        // With stages 01 and 02 done, the tutorial stands at starting a new game.
        Boot(new JObject { ["Tutorial.01_BeforeFirstGame"] = new JObject { ["Complete"] = true },
            ["Tutorial.02_GetFirstAchieveReward"] = new JObject { ["Complete"] = true } });
        host.Wait(5);
        Assert.Equal("Start a new game", Arrow());
        Assert.True(host.Tap(Menu + "StartNewGameButton"));
        host.Wait(1);
        host.Tap(Taps + "Left");
        for (int i = 0; i < 60 && EngineHost.Find(NewTop) == null; i++)
            host.Wait(1);
        host.Wait(2);
        host.Tap(NewTop);
        // Tries Skip up to 30 times with no wait between tries, stopping at the first tap that
        // succeeds.
        for (int i = 0; i < 30 && !host.Tap(Skip); i++)
        {
        }
        host.Wait(3);
        Assert.True(Player.TutorialCompleted);
        Assert.Null(EngineHost.Find(Root + "TutorialArrowWindow"));
    }

    [Fact]
    public void TappingTheSkillSlotAgainAfterTheMergeBringsNoHandBack()
    {
        var nodes = new JObject();
        // Six stages done put the tutorial at the skill upgrade, with two IceBall items in the
        // inventory for the merge.
        foreach (string stage in new[] { "01_BeforeFirstGame", "02_GetFirstAchieveReward", "03_StartGame", "04_ShopBuyChest", "05_ChestIncubator", "06_OpenChestAndGetSkills" })
            nodes["Tutorial." + stage] = new JObject { ["Complete"] = true };
        JObject ice = JObject.Parse("{ '$type': 'BonusInventoryItem', 'Value': 1.0, 'ItemName': 'Items.Bonuses.IceBall', 'Count': 1 }");
        nodes["Inventory.Inventory"] = new JObject { ["InventoryItems"] = new JObject {
            ["Skin"] = JArray.Parse("[ { 'ItemName': 'Items.Skins.default', 'Count': 1 } ]"), ["Bonus"] = new JArray(ice, ice.DeepClone()) } };
        Boot(nodes);
        host.Wait(5);
        Assert.Equal("Upgrade a skill", Arrow());
        string slot = MergeTheTwoSkillsInTheSkinWindow();
        Assert.True(host.Tap(slot));
        host.Wait(2);
        Assert.Null(EngineHost.Find(Root + "TutorialDraggingHandWindow"));
        // The repeated slot tap must not send the "Step 10" event again.
        Assert.Equal(1, Sent("Step 10"));
        Assert.True(host.Tap(Skins + "BackButton"));
        host.Wait(3);
        Assert.True(Player.TutorialCompleted);
        Assert.Null(EngineHost.Find(Root + "TutorialDraggingHandWindow"));
    }

    [Fact]
    public void TutorialHandStandsAtItsPointAndTheLastShownHidesWithoutStartingAgain()
    {
        Boot(new JObject { [PlayerController.PlayerInfoPath] = new JObject { ["TutorialCompleted"] = true } });
        host.Wait(5);
        Vector3 start = new Vector3(-100, 0, 0), end = new Vector3(100, 50, 0);
        // A hand shown with only an end point is expected to stand still there.
        Transform hand = TutorialDraggingHand.Show(new TutorialDraggingHand.Options(end)).HandSpineWidget.transform;
        host.Wait(2);
        Assert.Equal(end, hand.position);

        // A repeating hand shown over the standing one, hidden as it pauses at the end of its move.
        hand = TutorialDraggingHand.Show(new TutorialDraggingHand.Options(start, end, 0.5f, true, 0.1f)).HandSpineWidget.transform;
        // Waits up to 60 frames for the repeating hand to reach its end point before hiding it.
        for (int i = 0; i < 60 && hand.position != end; i++)
            host.Wait(1f / GameHost.FramesPerSecond);
        TutorialDraggingHand.Hide();
        host.Wait(0.2f);
        Assert.Equal(end, hand.position);
        host.Wait(1);
        // One second later the hand window is gone, so the hide finished without the move starting
        // again.
        Assert.Null(EngineHost.Find(Root + "TutorialDraggingHandWindow"));
    }
}
