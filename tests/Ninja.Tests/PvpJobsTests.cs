/*
 * Runs the PvP flows through a GameHost that belongs to the test instance: the lobby, a bot round,
 * league rewards, leaderboards, relaunch and offline errors. Boot writes a save in a fresh folder,
 * optionally runs a callback such as Rivals to put accounts on the PlayFab server, and can mark
 * the network unreachable. Text reads label values from the lines that host.Show returns, while
 * IsOpen and WaitFor check windows in the scene. Tests that go offline reset
 * Application.internetReachability in finally, because it is static and would otherwise carry into
 * the next test.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using PlayFab.ClientModels;
using UnityEngine;
using Xunit;

// The PvP jobs (lobby, a round against a bot, leagues, boards, a failed login), played through GameHost.
// Each data folder is a new device with its own PlayFab stand-in server (kept in the folder), so each test is a new player.
public class PvpJobsTests
{
    const string Root = "Level/UIRoot/", Menu = Root + "MainMenuWindow/", Lobby = Root + "LobbyWindow/";
    const string Chest = Root + "LobbyChestPopup/", Board = Lobby + "Data/GlobalBoard/", League = Lobby + "Data/LeagueBoard/";

    /// <summary>
    /// xUnit creates a new test-class instance for each test, so each test gets its own host.
    /// </summary>
    readonly GameHost host = new GameHost(new StringWriter());

    static PlayerInfoModel Info { get { return PlayerController.Instance.PlayerInfo; } }

    // A save past the tutorial at level 4 (PvP opens at 3) with these PlayerInfo members; boots into the main menu.
    // before runs in the new world before its first frame (other players on the server, a shared copy).
    void Boot(string info = "", bool offline = false, Action before = null)
    {
        string data = Path.Combine(Path.GetTempPath(), "ninja-pvp-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(data);
        EngineHost.PersistentDataPath = data;
        // The info text is spliced inside the object literal, so callers start it with a comma;
        // Json.NET accepts the single-quoted JSON.
        var player = JObject.Parse("{ 'TutorialCompleted': true, 'experience': 1000, 'currency': { 'currency': 100 }" + info + " }");
        File.WriteAllText(PlayersManager.SaveFile, new JObject { ["Nodes"] = new JObject { [PlayerController.PlayerInfoPath] = player } }.ToString());
        host.Boot(data);
        // The callback runs after the boot and before any simulated time passes.
        before?.Invoke();
        // Reachability is cut after the callback and before the first Wait, so the game starts out
        // offline.
        if (offline)
            Application.internetReachability = NetworkReachability.NotReachable;
        host.Wait(4);
    }

    void OpenLobby()
    {
        Assert.True(host.Tap(Menu + "PvpButton"));
        host.Wait(3);
    }

    string Text(string path)
    {
        // Returns null when no line starts with the path followed by " = ".
        string line = host.Show().FirstOrDefault(l => l.StartsWith(path + " = "));
        // Skips the path, the " = " and one more character, the value's opening quote; Trim drops
        // the closing one. For example, a line path = "1500" gives 1500.
        return line == null ? null : line.Substring(path.Length + 4).Trim('"');
    }

    static bool IsOpen(string window)
    {
        // A missing object or an inactive one both count as closed.
        GameObject go = EngineHost.Find(Root + window);
        return go != null && go.activeInHierarchy;
    }

    void WaitFor(string window, float seconds)
    {
        // Polls in half-second steps until the time is used up, then fails with the window's name.
        for (float t = 0; t < seconds && !IsOpen(window); t += 0.5f)
            host.Wait(0.5f);
        Assert.True(IsOpen(window), window + " did not open");
    }

    // Other players on the server, with Elo 5001 to 5000 + count (above the new player's 1500).
    static void Rivals(int count)
    {
        // Rival i logs in with its own device ID and sets both Elo statistics to 5000 + i. With 12
        // rivals the top rating is 5012, and all of them rank above the new player.
        for (int i = 1; i <= count; i++)
        {
            PlayFab.PlayFabClientAPI.LoginWithAndroidDeviceID(new LoginWithAndroidDeviceIDRequest { AndroidDeviceId = "pvp-rival-" + i, CreateAccount = true }, null, null);
            PlayFab.PlayFabClientAPI.UpdatePlayerStatistics(new UpdatePlayerStatisticsRequest { Statistics = new[] { "Elo", "Elo15" }
                .Select(s => new StatisticUpdate { StatisticName = s, Value = 5000 + i }).ToList() }, null, null);
        }
    }

    /// <summary>
    /// This is the viewport rect of the local game camera: 0.88 wide during the bot round and 1
    /// again back in the lobby.
    /// </summary>
    static Rect LocalCamera { get { return Ninja.Game.StandaloneInstance.SceneLayer.mainCamera.GetComponent<tk2dCamera>().CameraSettings.rect; } }

    [Fact]
    public void PvpTappedOfflineThenOnlineFromANewMenuOpensOneLobby()
    {
        try
        {
            Boot(offline: true);
            Assert.True(host.Tap(Menu + "PvpButton"));
            host.Wait(1);
            // Offline, the PvP button brings up the error window, which is dismissed by tapping
            // it.
            Assert.True(host.Tap(Root + "ErrorWindow"));
            // Back from the skin window builds a new main menu.
            Assert.True(host.Tap(Menu + "ChooseSkinButton"));
            host.Wait(2);
            Assert.True(host.Tap(Root + "ChooseSkinWindow/BackButton"));
            host.Wait(2);
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            OpenLobby();
            // After an offline tap and a rebuilt menu, one online tap leaves exactly one
            // LobbyView.
            Assert.Single(UnityEngine.Object.FindObjectsOfType<LobbyView>());
        }
        finally
        {
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        }
    }

    [Fact]
    public void LobbyOpensAfterLoginOnceTheLevelUnlocksPvp()
    {
        Boot();
        Assert.True(PlayfabController.Instance.IsOnline);
        OpenLobby();
        Assert.True(IsOpen("LobbyWindow"));
        Assert.False(IsOpen("MainMenuWindow"));
        // A new player's 1500 rating places them in bronze league #3.
        Assert.Equal("Bronze league #3", Text(Lobby + "WeeklyChest/League"));
        Assert.Equal("1500", Text(Board + "PlayerLine/Elo"));
    }

    [Fact]
    public void BotRoundLostByAnIdlePlayerCostsEloAndReturnsToTheLobby()
    {
        var faults = new System.Collections.Generic.List<string>();
        // Only exceptions are collected. The static handler is removed in finally, and the check
        // runs after the round has finished.
        Application.LogCallback log = (text, trace, type) => { if (type == LogType.Exception) faults.Add(text); };
        Application.logMessageReceived += log;
        try
        {
            PlayBotRound();
        }
        finally
        {
            Application.logMessageReceived -= log;
        }
        Assert.Empty(faults);
    }

    void PlayBotRound()
    {
        Boot();
        OpenLobby();
        Assert.True(host.Tap(Lobby + "BotGameButton"));
        host.Wait(1);
        // The bot takes one of two names.
        Assert.Contains(Text(Root + "NetGameInterfaceWindow/Info/EnemyInfo/Name"), new[] { "Kenji", "Hana" });
        Assert.Equal(0.88f, LocalCamera.width, 3);

        WaitFor("NetGameEnd", 30);
        Assert.Equal("Defeat", Text(Root + "NetGameEnd/Loose/Title"));
        // An idle loss costs 10 to 20 points from 1500. The label shows the signed change, so 1485
        // shows as -15.
        Assert.InRange(Info.EloScore, 1480, 1490);
        Assert.Equal((Info.EloScore - 1500).ToString(), Text(Root + "NetGameEnd/Elo/IncrementLoose"));
        Assert.True(Info.PvpSeasonPlayed);
        // Playing a round marks the season as played and schedules the weekly chest for a future
        // date.
        Assert.True(Info.NextWeeklyChestDate > DateTime.UtcNow);

        host.Wait(2.1f);
        Assert.True(host.Tap(Root + "NetGameEnd/CloseButton"));
        host.Wait(2);
        Assert.True(IsOpen("LobbyWindow"));
        Assert.Equal(1f, LocalCamera.width);
        // Back in the lobby, the NetGame object is inactive and the board row shows the new
        // rating.
        Assert.False(EngineHost.Find("Level/NetGame").activeSelf);
        Assert.Equal(Info.EloScore.ToString(), Text(Board + "PlayerLine/Elo"));
    }

    [Fact]
    public void ARelaunchKeepsALostRatingAndTheBoardsOwnRow()
    {
        PlayBotRound();
        int elo = Info.EloScore;
        host.Quit();
        // Booting again from the same folder reloads the save that Quit wrote.
        host.Boot(EngineHost.PersistentDataPath);
        host.Wait(4);
        Assert.Equal(elo, Info.EloScore);
        OpenLobby();
        Assert.Equal(elo.ToString(), Text(Board + "PlayerLine/Elo"));
    }

    [Fact]
    public void WeeklyChestAtTheWeeksEndPaysGoldAndPrizesAndStartsANewSeason()
    {
        // The chest date is already past and a reward is stored, so opening the lobby shows the
        // chest. A rating of 1750 places the player in bronze league #1.
        Boot(", 'eloScore': 1750, 'pvpSeasonPlayed': true, 'NextWeeklyChestDate': '2020-01-01T00:00:00Z'," +
             " 'Reward': { 'gold': 150, 'prizes': [ { 'ItemName': 'Items.Chests.Rare', 'Count': 1 } ] }");
        OpenLobby();
        Assert.True(IsOpen("LobbyChestPopup"));
        Assert.Equal("Bronze league #1 weekly chest", Text(Chest + "League"));
        Assert.True(host.Tap(Chest + "OpenButton"));
        host.Wait(2);
        // The second prize clone holds the gold, at least the stored 150.
        int gold = int.Parse(Text(Chest + "Prizes/PrizeTemplate(Clone)#2/Gold"));
        Assert.True(gold >= 150);
        Assert.True(host.Tap(Chest + "GetButton"));
        host.Wait(2);

        Assert.False(IsOpen("LobbyChestPopup"));
        // The save started with 100 gold, so the claim adds exactly the gold shown.
        Assert.Equal(100 + gold, Info.Gold);
        Assert.Contains(PlayerController.Instance.Inventory.Chests, c => c.ItemName == "Items.Chests.Rare");
        // The new season lowers the rating, here from 1750 to 1550, clears the played flag and the
        // stored reward, and resets the chest date.
        Assert.Equal(1550, Info.EloScore);
        Assert.False(Info.PvpSeasonPlayed);
        Assert.Equal(PlayerInfoModel.NullDateTime, Info.NextWeeklyChestDate);
        Assert.Equal(0, Info.Reward.Gold);
        Assert.True(IsOpen("LobbyWindow/WeeklyChest"));
    }

    [Fact]
    public void EloCrossingLeagueStepsPaysEachStepOnceAndPrizesOnLeavingALeague()
    {
        // Crossing 1600 pays 50 once. Dropping below it and crossing again pays nothing more.
        // Crossing steps up to 1810 adds 100 and 150, and leaving the league adds one simple chest
        // as the only prize.
        Boot(", 'eloScore': 1590");
        Info.EloScore = 1610;
        Assert.Equal(50, Info.Reward.Gold);
        Info.EloScore = 1590;
        Info.EloScore = 1610;
        Assert.Equal(50, Info.Reward.Gold);
        Info.EloScore = 1720;
        Info.EloScore = 1810;
        Assert.Equal(50 + 100 + 150, Info.Reward.Gold);
        Assert.Equal("Items.Chests.Simple", Info.Reward.prizes.Single().ItemName);
    }

    [Fact]
    public void LobbyBoardsListTheServersPlayersWithThePlayersOwnRow()
    {
        // Twelve rivals rank above the player's 1500, so the player's own row sits below position
        // 12.
        Boot(before: () => Rivals(12));
        OpenLobby();
        Assert.Equal("1", Text(Board + "Scroll/Grid/LineTemplate(Clone)/Pos"));
        Assert.Equal("5012", Text(Board + "Scroll/Grid/LineTemplate(Clone)/Elo"));
        // The player's own row is colored differently from the listed lines.
        Assert.NotEqual(EngineHost.Find(Board + "PlayerLine").GetComponent<UIWidget>().color, EngineHost.Find(Board + "Scroll/Grid/LineTemplate(Clone)").GetComponent<UIWidget>().color);
        Assert.True(int.Parse(Text(Board + "PlayerLine/Pos")) > 12);
        Assert.Equal("1500", Text(Board + "PlayerLine/Elo"));

        Assert.True(host.Tap(Lobby + "Data/Tabs/LeagueTab"));
        host.Wait(2);
        Assert.True(IsOpen("LobbyWindow/Data/LeagueBoard"));
        // The league tab lists the same top rival, with the player again below position 12.
        Assert.Equal("5012", Text(League + "Scroll/Grid/LineTemplate(Clone)/Elo"));
        Assert.True(int.Parse(Text(League + "PlayerLine/Pos")) > 12);

        Assert.True(host.Tap(Lobby + "BackButton"));
        host.Wait(2);
        Assert.True(host.Tap(Menu + "LeaderboardButton"));
    }

    [Fact]
    public void OfflineARoundWithANewBestEndsAndPvpShowsTheErrorAndFailNetworkWindows()
    {
        try
        {
            // Another device left a shared copy, which a round's sync would merge if the cloud were reachable.
            Boot(offline: true, before: () =>
            {
                // The shared copy holds a net score of 1500, which the round's sync would merge if
                // it could reach the cloud.
                string shared = new SyncProgressAlgorithm(null).SharedFile;
                Directory.CreateDirectory(Path.GetDirectoryName(shared));
                File.WriteAllText(shared, Serialization.SerializeBSONToData(new SharedProgress { TopNetScores = 1500 }));
            });
            Assert.False(PlayfabController.Instance.IsOnline);
            Assert.True(host.Tap(Menu + "StartNewGameButton"));
            // A kill beats the save's best score of 0, so the round's end syncs the progress.
            Ninja.Game game = Ninja.Game.StandaloneInstance;
            // Up to 600 steps of 0.1 s. Each step taps toward any regular zombie past the death
            // point until the score is above zero.
            for (int i = 0; i < 600 && game.ScoreCalculate.Score == 0; i++)
            {
                Enemy e = game.enemyGenerator.Enemies.Find(x => x is RegularEnemy && ((RegularEnemy)x).IsOverDeathPoint);
                if (e != null)
                    host.Tap(Root + "GameInterfaceWindow/Taps/" + (e.transform.position.x < 0 ? "Left" : "Right"));
                host.Wait(0.1f);
            }
            WaitFor("NewTopValueWindow", 30);
            // Two taps a second apart dismiss the new-top window before the main menu is awaited.
            host.Tap(Root + "NewTopValueWindow");
            host.Wait(1);
            host.Tap(Root + "NewTopValueWindow");
            WaitFor("MainMenuWindow", 5);
            Assert.True(Info.MaxScore > 0);

            Assert.True(host.Tap(Menu + "PvpButton"));
            host.Wait(1.5f);
            // With no network, PvP shows both the error and the failed-network windows, and
            // neither the loading window nor the lobby.
            Assert.True(IsOpen("ErrorWindow"));
            Assert.True(IsOpen("FailNetwork"));
            Assert.False(IsOpen("LoadingWindow"));
            Assert.False(IsOpen("LobbyWindow"));
            Assert.Equal("Network connection lost", Text(Root + "FailNetwork/Message"));
        }
        finally
        {
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        }
    }

    [Fact]
    public void GlobalBoardScrollsPageByPageToTheServersLastPlayer()
    {
        // The 25 rivals plus the new player make 26 board entries.
        Boot(before: () => Rivals(25));
        OpenLobby();
        // Collects the position labels of the grid lines that are currently built.
        Func<string[]> shown = () => host.Show().Where(l => l.StartsWith(Board + "Scroll/Grid/") && l.Contains("/Pos = "))
            .Select(l => l.Substring(l.IndexOf(" = ") + 3).Trim('"')).ToArray();
        // Only the first seven positions are built at first.
        Assert.Equal(new[] { "1", "2", "3", "4", "5", "6", "7" }, shown());
        // Scrolling down a row at a time asks for each next page as its first row comes in.
        var seen = new System.Collections.Generic.HashSet<string>();
        UIScrollView scroll = EngineHost.Find(Board + "Scroll").GetComponent<UIScrollView>();
        // Forty steps of 80 units, with 0.2 s for each page to load; the set gathers every
        // position shown along the way.
        for (int i = 0; i < 40; i++)
        {
            seen.UnionWith(shown());
            scroll.MoveRelative(new Vector3(0, 80, 0));
            host.Wait(0.2f);
        }
        // Every position from 1 to 26 was shown at some point.
        Assert.Equal(Enumerable.Range(1, 26).Select(n => n.ToString()), seen.OrderBy(int.Parse));
        // The wrap content's lower index limit is -26, one row per board entry.
        Assert.Equal(-26, EngineHost.Find(Board + "Scroll/Grid").GetComponent<UIWrapContent>().minIndex);
    }
}
