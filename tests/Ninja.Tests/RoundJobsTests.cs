/*
 * Plays single-player rounds end to end through GameHost, the way a player would. Tests tap UI
 * paths under the level's UI root, advance game time with Wait, and then check the game, the
 * player model and the score calculator. Each test starts with Boot, which writes a fresh save
 * into a new temp folder and boots a new host, so tests never share save data. G, Player and
 * Scores are properties, so every read returns the instance current at that moment; this matters
 * when a test boots twice. The helpers build on one another: Open checks one window, WaitFor polls
 * in 0.05 s steps, Shown adds the show animation, KillUntil aims shots at zombies, and Kill counts
 * kills.
 */
using System;
using System.IO;
using System.Linq;
using Ninja;
using UnityEngine;
using Xunit;

// The single-player round (issue 21, jobs J1-J8), played through GameHost as a player taps.
public class RoundJobsTests
{
    /// <summary>
    /// Every window path in these tests is relative to this root; Tap and Open add it in front.
    /// </summary>
    const string UI = "Level/UIRoot/";
    /// <summary>
    /// The host's text sink. There is one per test instance, and a test that boots twice uses it
    /// for both hosts.
    /// </summary>
    readonly StringWriter output = new StringWriter();
    /// <summary>
    /// Each Boot replaces this, so after a second Boot the earlier host is no longer used.
    /// </summary>
    GameHost host;

    static Game G { get { return Game.StandaloneInstance; } }
    static PlayerInfoModel Player { get { return PlayerController.Instance.PlayerInfo; } }
    /// <summary>
    /// The cast uses as, so a different calculator type gives null, and the first member read then
    /// throws.
    /// </summary>
    static FullNinjaScoresCalculate Scores { get { return G.ScoreCalculate as FullNinjaScoresCalculate; } }

    // A save with the tutorial and the in-round hints done (plus the given PlayerInfo fields) boots into the main menu.
    void Boot(string playerInfo = "")
    {
        // The Guid in "N" format is 32 hex digits with no dashes, so every boot gets its own empty
        // data folder.
        string data = Path.Combine(Path.GetTempPath(), "ninja-round-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(data);
        // Makes one ",\"Tutorial.X\":{\"Complete\":true}" member for each of the five hints. The
        // leading commas let the members follow the PlayerInfo node inside Nodes.
        string hints = string.Concat(new[] { "3Miss", "TowerFall", "Bomb", "Blackspot", "Poison" }.Select(h => ",\"Tutorial." + h + "\":{\"Complete\":true}"));
        // playerInfo is spliced in raw after TutorialCompleted, so it must start with a comma,
        // e.g. ",\"experience\":139".
        File.WriteAllText(Path.Combine(data, "save.json"), "{\"Nodes\":{\"Player.PlayerInfo\":{\"TutorialCompleted\":true" + playerInfo + "}" + hints + "}}");
        host = new GameHost(output);
        host.Boot(data);
        // The seed is set after Boot, so the round's random draws start from the same state on
        // every run.
        UnityEngine.Random.InitState(1);
        host.Wait(4);
    }

    /// <summary>
    /// Passes on host.Tap's result; tests assert it where the tap has to land.
    /// </summary>
    bool Tap(string path)
    {
        return host.Tap(UI + path);
    }

    static bool Open(string window)
    {
        // False both when the object is missing and when it or a parent is inactive.
        GameObject go = EngineHost.Find(UI + window);
        return go != null && go.activeInHierarchy;
    }

    void WaitFor(Func<bool> done, float seconds = 60)
    {
        // Runs at most seconds × 20 steps of 0.05 s, e.g. 60 s gives 1200 steps. It stops as soon
        // as done is true. Running out of time does not fail here; callers assert afterwards.
        for (int i = 0; i < seconds * 20 && !done(); i++)
            host.Wait(0.05f);
    }

    // Waits for the window and its show animation (its buttons are touchable after it).
    void Shown(string window, float seconds = 6)
    {
        WaitFor(() => Open(window), seconds);
        // The extra second covers the show animation; taps made earlier may miss.
        host.Wait(1);
        // The window name is the failure message, so a timeout names the missing window.
        Assert.True(Open(window), window);
    }

    // Aims as a player does: taps the side of a zombie that has climbed past the death point (its shield gone).
    void KillUntil(Func<bool> done)
    {
        // Each of up to 3000 steps either fires one shot or waits 0.05 s. It also stops when the
        // round ends, so a loss never hangs the loop.
        for (int i = 0; i < 3000 && !done() && !G.IsGameEnded; i++)
        {
            // Takes the first running regular zombie that is over the death point; the others are
            // left to climb.
            Enemy e = G.enemyGenerator.Enemies.Find(x => x is RegularEnemy && x.State == EnemyState.Running && ((RegularEnemy)x).IsOverDeathPoint);
            // Fires only while no shell is flying, so one shot goes to each target. A negative x
            // means the left side, so the left tap zone is used.
            if (e != null && G.gun.Shells.Count == 0)
                Tap("GameInterfaceWindow/Taps/" + (e.transform.position.x < 0 ? "Left" : "Right"));
            else
                host.Wait(0.05f);
        }
    }

    void Kill(int kills)
    {
        // The goal is counted from the current total, so kills made earlier do not count toward
        // it.
        int goal = Scores.KillsCount + kills;
        KillUntil(() => Scores.KillsCount >= goal);
        Assert.True(Scores.KillsCount >= goal, "kills: " + Scores.KillsCount + " of " + goal);
    }

    // The default skin with the skill in its slot.
    static void Equip(string skill)
    {
        SkinData skin = CurrentGameState.Instance.GetModel<SkinModel>("Items.Skins.default").GetData();
        // Writes into slot 0 of the shared default-skin model, so the call must come before Play
        // for the round to see the skill. The skill is level 1 (its value is 1).
        skin.Bonuses[0] = new BonusInventoryItem(CurrentGameState.Instance.GetModel<BonusItemModel>("Items.Bonuses." + skill), 1);
    }

    // Waits until the highest zombie (the one a shot down the middle meets first) is a plain one past the death point.
    void WaitForPlainZombieOnTop()
    {
        // Ignores blowing enemies and takes the highest one. The as cast gives null when that
        // enemy is not a RegularEnemy (e.g. a boss), so the wait keeps going.
        Func<RegularEnemy> top = () => G.enemyGenerator.Enemies.FindAll(e => e.State != EnemyState.Blowing)
            .OrderByDescending(e => e.transform.position.y).FirstOrDefault() as RegularEnemy;
        // A single component marks the zombie as plain. This only waits, at most 10 s, and never
        // asserts.
        WaitFor(() => top() != null && top().State == EnemyState.Running && top().IsOverDeathPoint && top().Components.Count == 1, 10);
    }

    // The menu's Play; the round's interface is touchable once its show animation is over.
    void Play()
    {
        // The one-second wait covers the round interface's show animation.
        Assert.True(Tap("MainMenuWindow/StartNewGameButton"));
        host.Wait(1);
    }

    // Stops shooting until a zombie reaches the hero (or the tower falls).
    void Lose()
    {
        // Fires no shots for up to 30 s, so the round can end only through a zombie or the tower.
        WaitFor(() => G.IsGameEnded, 30);
        Assert.True(G.IsGameEnded);
    }

    [Fact]
    public void RoundPlaysFromTheMenuThroughAWaveToTheZombieThatEndsIt()
    {
        Boot();
        Play();
        Assert.False(Open("MainMenuWindow"));
        // The first kill is also the first shot, and the next assert expects it to start the
        // tower's fall.
        Kill(1);
        Assert.True(G.tower.IsFalling, "the first shot starts the tower's fall");
        // host.Show() lists visible labels as path = "text"; one kill should show a score of 1.
        Assert.Contains(UI + "GameInterfaceWindow/Top/Strips/Score = \"1\"", host.Show());
        int wave = G.WavesController.CurrentWave;
        // Up to 20 single kills, stopping as soon as the wave number changes.
        for (int i = 0; i < 20 && G.WavesController.CurrentWave == wave; i++)
            Kill(1);
        Assert.Equal(wave + 1, G.WavesController.CurrentWave);
        Assert.True(G.newWaveBanner.gameObject.activeSelf);
        Assert.Equal("New wave", G.newWaveBanner.levelLabel.text);
        // The score goes above the kill count only when kills earn more than a point each.
        Assert.True(Scores.Score > Scores.KillsCount, "the combo multiplies the points");

        // No more shots are fired, so the round ends by a zombie or the tower, as the next assert
        // checks.
        WaitFor(() => G.IsGameEnded);
        Assert.True(G.deathType == DeathType.Zombie || G.deathType == DeathType.TowerFall);
        Shown("NewTopValueWindow");
        // The results window's Scores label must equal the calculator's Score.
        Assert.Contains(UI + "NewTopValueWindow/Scores = \"" + Scores.Score + "\"", host.Show());
    }

    [Fact]
    public void ContinueAfterLosingOncePerRoundWithGoldOrAnAd()
    {
        Boot();
        // A minimum level of 0 lets the continue offer appear at the save's starting level.
        Player.Settings.ContinueAfterFailMinLevel = 0;
        Play();
        Lose();
        Shown("ContinuePlayWindow");
        Assert.True(Tap("ContinuePlayWindow/Strips/GoldStrip"));
        host.Wait(1);
        // The boot save sets no currency, so the expected purse is a starting 100 gold minus one
        // continue.
        Assert.Equal(100 - Player.Settings.ContinuePlayCost, Player.Gold);
        Assert.False(G.IsGameEnded);
        // One shot after the continue; Lose then waits for the second end.
        Assert.True(Tap("GameInterfaceWindow/Taps/Left"));
        Lose();
        Shown("NewTopValueWindow");
        // The round already used its continue, so the second loss goes straight to results.
        Assert.False(Open("ContinuePlayWindow"));

        host.Wait(2);
        Tap("NewTopValueWindow");
        host.Wait(1);
        // A new round offers the continue again, because the limit is once per round.
        Play();
        Lose();
        Shown("ContinuePlayWindow");
        Assert.True(Tap("ContinuePlayWindow/Strips/AdStrip"));
        WaitFor(() => !Open("ContinuePlayWindow"), 3);
        Assert.False(G.IsGameEnded);
        // The ad continue leaves the purse as it was after the earlier gold payment.
        Assert.Equal(100 - Player.Settings.ContinuePlayCost, Player.Gold);
    }

    [Theory]
    [InlineData(false, false)]
    [InlineData(true, false)]
    [InlineData(false, true)]
    public void ResultsCountTheRoundThenTheMenuAddsTheXpAndTheBestScoreIsSavedAndReported(bool shellInFlight, bool bot)
    {
        // The three cases are a plain player round, a player round with shells still flying at the
        // end, and the bot round.
        Boot();
        // The menu's bot round (seed 1): after its continue it ends inside a physics step whose other hits come after the end.
        if (bot)
        {
            Assert.True(Tap("MainMenuWindow/BotButton"));
            // Up to 600 s of game time for the bot round to end on its own.
            WaitFor(() => Open("NewTopValueWindow"), 600);
        }
        else
        {
            Play();
            Kill(5);
        }
        // Shoots at the other side while a zombie climbs its last 150 units to the hero, so shells are still flying when it arrives.
        for (int i = 0; shellInFlight && i < 600 && !G.IsGameEnded; i++)
        {
            Enemy e = G.enemyGenerator.Enemies.Find(x => x is RegularEnemy && ((RegularEnemy)x).IsOverDeathPoint);
            // Fires only while a zombie is within 150 units below the hero. The tap goes to the
            // opposite side, so the shell misses and is still flying when the zombie arrives.
            if (e != null && e.transform.position.y > G.hero.transform.position.y - 150)
                Tap("GameInterfaceWindow/Taps/" + (e.transform.position.x < 0 ? "Right" : "Left"));
            host.Wait(0.05f);
        }
        Lose();
        FullNinjaScoresCalculate scores = Scores;
        // The results total is the score plus the three bonuses; e.g. 40 + 5 + 3 + 0 = 48 gives 4
        // XP, since 48 / 10 is integer division.
        int total = scores.Score + scores.AccBonus + scores.ComboBonus + scores.BossBonus;
        Shown("NewTopValueWindow");
        host.Wait(2);
        Assert.Contains(UI + "NewTopValueWindow/Score = \"" + total + "\"", host.Show());
        Assert.Contains(UI + "NewTopValueWindow/Xp/Value = \"" + total / 10 + "\"", host.Show());
        Assert.True(Tap("NewTopValueWindow"));
        host.Wait(1);
        Assert.True(Open("MainMenuWindow"));
        // The save starts with no experience, so the XP gained is the whole total / 10.
        Assert.Equal(total / 10, Player.Experience);
        Assert.Equal(total, Player.MaxScore);
        // Console.Out is redirected so the leaderboard report can be read. The finally block
        // restores it even if the tap throws.
        TextWriter console = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        try
        {
            Assert.True(Tap("MainMenuWindow/LeaderboardButton"));
        }
        finally
        {
            Console.SetOut(console);
        }
        Assert.Contains("Leaderboard LEADERBOARD_ID_PLACEHOLDER: Player " + total, log.ToString());
        // Quit has to write the save before the file is read back.
        host.Quit();
        Assert.Contains("\"MaxScore\": " + total, File.ReadAllText(PlayersManager.SaveFile));
    }

    [Fact]
    public void ResultsClosedQuicklyStillPayEveryCoinOfTheRound()
    {
        Boot();
        Play();
        KillUntil(() => Scores.GoldCollected > 0);
        Lose();
        // The expected purse is worked out before results open, from the gold held plus the coins
        // collected this round.
        int gold = Player.Gold + Scores.GoldCollected;
        Shown("NewTopValueWindow");
        Assert.True(Tap("NewTopValueWindow"));
        // A second tap straight after the first, with no wait, while the window is still closing;
        // the coins must still be paid once, in full.
        Assert.True(Tap("NewTopValueWindow"));
        host.Wait(1);
        Assert.True(Open("MainMenuWindow"));
        Assert.Equal(gold, Player.Gold);
    }

    [Fact]
    public void LevelUpShowsItsPrizesOnceAndGivesThemOnClose()
    {
        // A player at level 1 with 139 XP; the XP from ten kills should reach level 2.
        Boot(",\"experience\":139");
        Assert.Equal(1, Player.Level);
        InventoryModel inventory = PlayerController.Instance.Inventory;
        // Counts before the round, so the prizes are checked as exactly one skill and one chest.
        int skills = inventory.Bonuses.Count, chests = inventory.Chests.Count;
        Play();
        Kill(10);
        Lose();
        Shown("NewTopValueWindow");
        host.Wait(2);
        Tap("NewTopValueWindow");
        Shown("GetNewLevelWindow");
        Assert.Equal(2, Player.Level);
        Assert.Contains(UI + "GetNewLevelWindow/PlayerInfo/Level = \"2\"", string.Join("\n", host.Show()));
        host.Wait(2);
        Assert.True(Tap("GetNewLevelWindow/GetButton"));
        host.Wait(1);
        Assert.False(Open("GetNewLevelWindow"));
        Assert.Equal(skills + 1, inventory.Bonuses.Count);
        Assert.Equal(chests + 1, inventory.Chests.Count);
        // Three more seconds check that the level-up window does not open a second time.
        host.Wait(3);
        Assert.False(Open("GetNewLevelWindow"));
    }

    [Fact]
    public void PauseStopsTheRoundAndKeepsTheSoundAndMusicSwitches()
    {
        Boot();
        Play();
        Tap("GameInterfaceWindow/Taps/Left");
        Assert.True(Tap("GameInterfaceWindow/Top/PauseButton"));
        Assert.True(GameTimeManager.IsStopped);
        // Reads the first zombie's position while paused; two seconds later it must not have
        // moved.
        Vector3 zombie = G.enemyGenerator.Enemies[0].transform.position;
        host.Wait(2);
        Assert.Equal(zombie, G.enemyGenerator.Enemies[0].transform.position);
        // Both switches are turned off here; the labels and the saved options are checked after
        // the reboot.
        Assert.True(Tap("PauseWindow/Sound"));
        Assert.True(Tap("PauseWindow/Music"));
        Assert.True(Tap("PauseWindow/ContinueButton"));
        host.Wait(1);
        Assert.False(GameTimeManager.IsStopped);
        Assert.NotEqual(zombie, G.enemyGenerator.Enemies[0].transform.position);
        // Pausing again shows the window's labels so the switch states can be read.
        Tap("GameInterfaceWindow/Top/PauseButton");
        Assert.Contains(UI + "PauseWindow/Sound/Off = \"Sound: off\"", host.Show());
        Assert.Contains(UI + "PauseWindow/Music/Off = \"Music: off\"", host.Show());
        host.Quit();

        // Reboots from the folder of the save just written by Quit, so the options must come back
        // from disk.
        host.Boot(Path.GetDirectoryName(PlayersManager.SaveFile));
        host.Wait(4);
        Assert.False(OptionsData.Instance.SoundEnabled);
        Assert.False(OptionsData.Instance.MusicEnabled);
    }

    [Fact]
    public void BackKeyInTheRoundAsksToQuit()
    {
        Boot();
        Play();
        // The back key must both open the exit prompt and stop game time.
        host.Key("Escape");
        host.Wait(0.5f);
        Assert.True(Open("ExitGameWindow"));
        Assert.True(GameTimeManager.IsStopped);
        Assert.True(Tap("ExitGameWindow/NoButton"));
        host.Wait(1);
        Assert.False(Open("ExitGameWindow"));
        Assert.False(GameTimeManager.IsStopped);
        host.Key("Escape");
        host.Wait(0.5f);
        // Yes does not close the window; it asks the engine to quit, which QuitCalled records.
        Assert.True(Tap("ExitGameWindow/YesButton"));
        Assert.True(EngineHost.QuitCalled);
    }

    [Fact]
    public void EquippedFireballChargesByKillsAndKillsWhenTapped()
    {
        Boot();
        Equip("FireBall");
        Play();
        // Only the equipped skill's button is shown in the round.
        Assert.True(Open("GameInterfaceWindow/Bonuses/FireBall"));
        Assert.False(Open("GameInterfaceWindow/Bonuses/IceBall"));
        Assert.False(Open("GameInterfaceWindow/Bonuses/Thunderbolt"));
        // The tap fails until kills have charged the skill.
        Assert.False(Tap("GameInterfaceWindow/Bonuses/FireBall"));
        Kill(10);
        // Waits for a plain zombie on top, so the fireball's first hit is a single kill.
        WaitForPlainZombieOnTop();
        int kills = Scores.KillsCount, shots = G.gun.TotalShots;
        Assert.True(Tap("GameInterfaceWindow/Bonuses/FireBall"));
        WaitFor(() => Scores.KillsCount > kills, 2);
        Assert.Equal(kills + 1, Scores.KillsCount);
        // The gun's shot count stays the same, so the fireball does not count as a gun shot.
        Assert.Equal(shots, G.gun.TotalShots);
        // A second tap fails: the charge was used up.
        Assert.False(Tap("GameInterfaceWindow/Bonuses/FireBall"));
    }

    [Fact]
    public void BotsPlayARoundByThemselves()
    {
        Boot();
        Assert.True(Tap("MainMenuWindow/BotButton"));
        Assert.True(G.BotPlaying);
        // Twenty seconds of play must be enough for more than five bot kills.
        host.Wait(20);
        Assert.True(Scores.KillsCount > 5, "kills: " + Scores.KillsCount);

        Boot();
        Assert.True(Tap("MainMenuWindow/AbsoluteBotButton"));
        Assert.True(G.AbsoluteBotPlaying);
        WaitFor(() => G.WavesController.CurrentWave > 3, 60);
        Assert.True(G.WavesController.CurrentWave > 3);
        // The absolute bot passes wave 3 without the gun firing once.
        Assert.Equal(0, G.gun.TotalShots);
    }

    [Fact]
    public void FistBossTakesALeftShotWhileItsEyeIsOpen()
    {
        Boot();
        Play();
        // Up to 40 single kills until the current wave's info reports a boss level.
        for (int i = 0; i < 40 && !G.WavesController.GetCurWaveInfo<WavesSettingsModel.WaveNinjaInfo>().IsBossLevel(); i++)
            Kill(1);
        FistBoss boss = null;
        float eyeOpened = -1;
        // Keeps going while the boss has not yet appeared or still has 3 HP; the first hit ends
        // the loop.
        for (int i = 0; i < 600 && !G.IsGameEnded && (boss == null || boss.HP == 3); i++)
        {
            // The boss is looked up until it is found, then the same reference is kept.
            boss = boss ?? G.enemyGenerator.Enemies.Find(e => e is FistBoss) as FistBoss;
            bool eye = boss != null && boss.eye.color.a >= 1;
            // Holds the time at which the eye was first fully opaque, and resets to -1 as soon as
            // it is not.
            eyeOpened = eye ? (eyeOpened < 0 ? Time.time : eyeOpened) : -1;
            // Zombies higher than the boss are met first: shoot those down, and aim at the boss when none is on the left.
            Enemy z = boss == null ? null : G.enemyGenerator.Enemies.Find(e => e is RegularEnemy && e.transform.position.y > boss.transform.position.y - 150
                && (e.transform.position.x < 0 || e.transform.position.y > boss.transform.position.y + 60));
            // In the open pose the left hand is down; the eye stays open 2 s.
            bool aim = z == null && eye && Time.time - eyeOpened < 1 && boss.skeleton.AnimationName == "Open" && boss.State == EnemyState.Running && boss.IsTransformOverTowerShieldPoint;
            // Fires only with no shell in flight. Aiming at the boss always uses the left tap, so
            // only a left shot is tried.
            if (G.gun.Shells.Count == 0 && (aim || z != null && z.State == EnemyState.Running && ((RegularEnemy)z).IsOverDeathPoint))
                Tap("GameInterfaceWindow/Taps/" + (aim || z.transform.position.x < 0 ? "Left" : "Right"));
            else
                host.Wait(0.05f);
        }
        // Exactly one hit, from 3 HP down to 2.
        Assert.Equal(2f, boss.HP);
    }

    [Fact]
    public void IceballFreezesTheZombiesAndThunderboltStrikesOne()
    {
        Boot();
        Equip("IceBall");
        Play();
        Bonus ice = G.GetBonus(BonusTypes.IceBall);
        // Keeps killing until the ice ball's charge is ready.
        KillUntil(() => ice.IsReady);
        WaitFor(() => G.enemyGenerator.Enemies.Exists(e => e.State == EnemyState.Running), 5);
        // Takes a snapshot of the zombies running at the moment of the tap; the cast expects every
        // one of them to be a RegularEnemy.
        RegularEnemy[] onTower = G.enemyGenerator.Enemies.FindAll(e => e.State == EnemyState.Running).Cast<RegularEnemy>().ToArray();
        Assert.True(Tap("GameInterfaceWindow/Bonuses/IceBall"));
        host.Wait(1);
        Assert.All(onTower, e => Assert.True(e.HasEnemyComponent(EnemyComponents.Ice)));
        // Two seconds after the freeze takes hold, the first zombie's local position must be
        // unchanged.
        Vector3 frozen = onTower[0].transform.localPosition;
        host.Wait(2);
        Assert.Equal(frozen, onTower[0].transform.localPosition);
        // Six seconds after the tap the ice has worn off every zombie in the snapshot.
        host.Wait(3);
        Assert.All(onTower, e => Assert.False(e.HasEnemyComponent(EnemyComponents.Ice)));

        Boot();
        Equip("Thunderbolt");
        Play();
        // Fifteen kills to charge the thunderbolt.
        Kill(15);
        WaitForPlainZombieOnTop();
        int kills = Scores.KillsCount;
        var tb = (BonusThunderbolt)G.GetBonus(BonusTypes.Thunderbolt);
        // The failure message shows the counter, end flag, wave and time, to explain a refused
        // tap.
        Assert.True(Tap("GameInterfaceWindow/Bonuses/Thunderbolt"), $"counter {tb.Counter} ended {G.IsGameEnded} wave {G.WavesController.CurrentWave} t {Time.time}");
        WaitFor(() => Scores.KillsCount > kills, 2);
        // Exactly one kill, matching one strike.
        Assert.Equal(kills + 1, Scores.KillsCount);
    }

    // The boss wave with a frog boss; a zombie reaching the hero sets off the ready shield (two charges at level 5),
    // which pushes the boss out: just as its tongue shoots, and later while its tongue is out.
    [Fact]
    public void FrogBossPushedOutByTheShieldHidesAndComesBackWithoutAStrayMinion()
    {
        Boot();
        Equip("Shield");
        // Adds 9 to the slot's value, so the shield skill goes from 1 to 10.
        CurrentGameState.Instance.GetModel<SkinModel>("Items.Skins.default").GetData().Bonuses[0].Value += 9;
        ((WavesSettingsModel.WaveNinjaInfo)CurrentGameState.Instance.GetModel<WavesSettingsModel>("Settings.WavesSettings.NinjaStandalone").WaveInfoes[2]).Boss = EnemyTypes.FrogBoss;
        Play();
        for (int i = 0; i < 40 && !G.WavesController.GetCurWaveInfo<WavesSettingsModel.WaveNinjaInfo>().IsBossLevel(); i++)
            Kill(1);
        FrogBoss boss = null;
        // Finds the boss and keeps it on first sight, as a side effect. The phase is true while
        // the boss runs with its skeleton shown and playing the named animation.
        Func<string, bool> phase = anim => (boss = boss ?? G.enemyGenerator.Enemies.Find(e => e is FrogBoss) as FrogBoss) != null
            && boss.State == EnemyState.Running && boss.skeleton.gameObject.activeSelf && boss.skeleton.AnimationName == anim;
        KillUntil(() => phase("tong_shoot_body"));
        // Just as the tongue shoots, the shield has the boss pushing out and the hero has no
        // arrived enemy.
        Assert.True(G.hero.EnemyArrived() == false && boss.State == EnemyState.PushingOut);
        KillUntil(() => boss.State == EnemyState.Running);
        // After it comes back, no regular zombie is left as a child of the tongue.
        Assert.Null(boss.tongue.GetComponentInChildren<RegularEnemy>());
        // The tongue stays out its plain 1 s (not twice that), so it is due to hide during the push's hide.
        boss.doubleDelayProb = 0;
        KillUntil(() => phase("passive_body"));
        // Keeps shooting for another 0.7 s after the tongue is out, so it is still out when the
        // push comes.
        float tongueOut = Time.time;
        KillUntil(() => Time.time - tongueOut > 0.7f);
        Assert.True(phase("passive_body"));
        Assert.True(G.hero.EnemyArrived() == false && boss.State == EnemyState.PushingOut);
        KillUntil(() => boss.State == EnemyState.Running);
        Assert.Equal(EnemyState.Running, boss.State);
        Assert.False(G.IsGameEnded);
    }

    // The fireball's blast on the tower takes the skill's size.
    [Fact]
    public void FireballBlastTakesTheSkillsSize()
    {
        Boot();
        Equip("FireBall");
        Play();
        var fireball = (BonusFireball)G.GetBonus(BonusTypes.FireBall);
        // Kills exactly the number the fireball needs to charge.
        Kill(fireball.CurMinCounter);
        Assert.True(Tap("GameInterfaceWindow/Bonuses/FireBall"));
        // The blast is the tower's direct child named explosion(Clone).
        Func<Transform> blast = () => G.tower.transform.Cast<Transform>().FirstOrDefault(t => t.name == "explosion(Clone)");
        WaitFor(() => blast() != null, 2);
        // The scale is 1 + 0.1 × level, e.g. 1.1 at level 1, compared to 4 decimal places.
        Assert.Equal(1 + fireball.Lvl * 0.1f, blast().localScale.x, 4);
        Assert.InRange(blast().GetComponent<CircleCollider2D>().radius, 120, 140);
    }
}
