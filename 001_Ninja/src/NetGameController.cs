/*
 * Mirrors the local (standalone) game to a peer and replays the peer's actions on a second game
 * view (netGame). SetPlayerInfo stops game time, starts the local game through StartNewNetGame,
 * applies the peer's info and reports readiness. While subscribed, local events such as shots, new
 * enemies, zombie actions, bonuses, tower impulses and background changes are turned into net
 * messages. Incoming messages are read and applied to netGame objects, which are matched by the
 * IDs shared between the two sides. SubscribeScene and UnsubscribeScene must be paired, and
 * teardown runs on a dropped connection, a network failure or destroy.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using Prime31;
using Ninja;
using Ninja.NetMessages;

public class NetGameController : NetController
{
    /// <summary>
    /// The 'new' hides the base Instance; the 'as' cast gives null when the base instance is not a
    /// NetGameController.
    /// </summary>
    public static new NetGameController Instance { get { return NetController.Instance as NetGameController; } }
    public Ninja.Game standaloneGame;
    public Ninja.NetGame netGame;

    protected ViewController waitWnd;

    /// <summary>
    /// The order matters: the local game is started and subscribed before the peer's skin and info
    /// are applied, and the peer is only told it is ready after that; NetworkServer.active tells
    /// StartGame whether the signal comes from the host.
    /// </summary>
    public override void SetPlayerInfo(NetPlayerInfo playerInfo)
    {
        GameTimeManager.Stop();
        StartNewNetGame();
        netGame.Init(playerInfo);
        if (NetController.Player)
        {
            NetController.Player.CallCmd_ReadyStartGame(NetworkServer.active);
        }
    }

    protected override void OnMatchMakerStart()
    {
        base.OnMatchMakerStart();
        // This guard keeps a repeated matchmaker start from opening a second wait window and
        // calling Prepare again.
        if (waitWnd == null)
        {
            waitWnd = InstancesManager.WindowsManager.CreateWindow<ViewController>(new WaitNetworkStarter(), null).View;
            waitWnd.OnWindowClosed += WaitWnd_OnWindowClosed;

            waitWnd.Show();

            // Prepare hooks standaloneGame.OnStart, so the opponent view comes up as soon as the
            // local game starts.
            netGame.Prepare();
        }
    }

    /// <summary>
    /// Only a close started elsewhere reaches this handler, because the code's own closes
    /// unsubscribe first; it returns to the lobby and undoes Prepare.
    /// </summary>
    void WaitWnd_OnWindowClosed(ViewController wnd)
    {
        waitWnd.OnWindowClosed -= WaitWnd_OnWindowClosed;
        waitWnd = null;
        standaloneGame.ShowLobby(false);
        netGame.CancelPrepare();
    }

    protected override void OnMatchMakerStartFailed()
    {
        base.OnMatchMakerStartFailed();

        // The handler is detached before Close so that closing the window here does not also show
        // the lobby and cancel Prepare.
        if (waitWnd != null)
        {
            waitWnd.OnWindowClosed -= WaitWnd_OnWindowClosed;
            waitWnd.Close();
        }

        // The roll is compared with BotProb: with BotProb 0.3, a roll of 0.25 switches to a bot
        // game and 0.5 leaves things as they are. Starting the standalone game then runs NetGame's
        // bot setup through the OnStart hook that Prepare added.
        if (Randomizer.GetRandValue(0f, 1f) < CurrentGameState.Instance.GetModel<NetBotSettingsModel>(NetBotSettingsModel.Path).BotProb)
        {
            netGame.netGameMode = Ninja.NetGame.NetGameMode.Bot;
            standaloneGame.StartNewGame();
        }
    }
    protected override void OnDropConnection()
    {
        base.OnDropConnection();
        UnsubscribeScene();
    }

    protected override void FailNetwork()
    {
        base.FailNetwork();
        // The failure window and result apply only to a real network game in progress; bot games
        // and idle states skip them.
        if (netGame.GameInProcess && netGame.netGameMode == Ninja.NetGame.NetGameMode.Net)
        {

            ViewController failNetworkView = InstancesManager.WindowsManager.CreateWindow(new FailNetworkStarter(standaloneGame), null).View;

            failNetworkView.Show();

            // With no internet on this device, the local player loses with NetworkStop; otherwise
            // the lost connection counts as a win for the local player.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                standaloneGame.Fail(DeathType.NetworkStop);
            }
            else
            {
                standaloneGame.NetWin();
            }
        }
        // Handlers are removed whether or not a game was running.
        UnsubscribeScene();
    }

    /// <summary>
    /// Subscribing before StartNewGame ensures the first enemies and shots of the new game are
    /// already forwarded. The wait window is closed with its handler detached so that the close
    /// does not cancel the match.
    /// </summary>
    public void StartNewNetGame()
    {
        SubscribeScene();
        NinjaNetworkManager.Instance.OnDropConnectionEvent += this.OnDropConnection;
        NinjaNetworkManager.Instance.OnMatchMakerStop += OnDropConnection;
        if (waitWnd != null)
        {
            waitWnd.OnWindowClosed -= WaitWnd_OnWindowClosed;
            waitWnd.Close();
        }
        standaloneGame.OnGameEnd += this.OnStandaloneGameEnd;
        standaloneGame.StartNewGame();
    }

    /// <summary>
    /// This handler runs once: it detaches itself and the drop handlers, then sends the local
    /// result. The field is named EnemyWin because, on the receiving side, the local player is the
    /// enemy.
    /// </summary>
    void OnStandaloneGameEnd(bool win, DeathType deathType)
    {
        standaloneGame.OnGameEnd -= OnStandaloneGameEnd;            
        NinjaNetworkManager.Instance.OnDropConnectionEvent -= OnDropConnection;
        NinjaNetworkManager.Instance.OnMatchMakerStop -= OnDropConnection;

        EndGameNetMsg msg = new EndGameNetMsg()
        {
            EnemyWin = win,
            EnemyDeathType = deathType
        };
        NetController.SendNetMsg(msg);
    }

    /// <summary>
    /// These are readiness flags collected on the host only; they are reset once both are set so
    /// the next match starts from false.
    /// </summary>
    private bool isServerReady = false;
    private bool isClientReady = false;
    /// <summary>
    /// Only the host counts readiness, and clients return at once. For example, if the client's
    /// signal arrives first, isClientReady is set and nothing else happens; when the host's own
    /// signal arrives, both flags are true, so they are cleared and CallCmd_StartGame runs. A
    /// repeated signal from the same side only sets its flag again.
    /// </summary>
    public void StartGame(bool fromServer)
    {
        if (!NetworkServer.active)
        {
            return;
        }
        if (fromServer)
        {
            isServerReady = true;
        } else
        {
            isClientReady = true;
        }
        if (isClientReady && isServerReady && NetController.Player)
        {
            isServerReady = isClientReady = false;
            NetController.Player.CallCmd_StartGame();
        }
    }

    public void GameReady(bool server)
    {
        StartGame(server);
        // The slow-start length comes from the player's settings.
        GameTimeManager.SlowStart(PlayerController.Instance.PlayerInfo.Settings.SlowStartTime, 0.1f);
    }

    /// <summary>
    /// This pairs with UnsubscribeScene. A C# event += adds the delegate again, so calling this
    /// twice without unsubscribing would make every local event send two messages.
    /// </summary>
    public void SubscribeScene()
    {
        NetController.RegisterHandler(NetMessagesTypes.Shoot, this.Shoot);
        NetController.RegisterHandler(NetMessagesTypes.RunNewEnemy, this.RunNewEnemy);
        NetController.RegisterHandler(NetMessagesTypes.ZombieJump, this.ZombieJump);
        NetController.RegisterHandler(NetMessagesTypes.ZombieDropShield, this.ZombieDropShield);
        NetController.RegisterHandler(NetMessagesTypes.ZombiePushOut, this.ZombiePushOut);
        NetController.RegisterHandler(NetMessagesTypes.ZombieKill, this.ZombieKill);
        NetController.RegisterHandler(NetMessagesTypes.ZombieEatHero, this.ZombieEatHero);
        NetController.RegisterHandler(NetMessagesTypes.TowerImpulse, this.TowerImpulse);
        NetController.RegisterHandler(NetMessagesTypes.EndGame, this.EndGame);
        NetController.RegisterHandler(NetMessagesTypes.BonusExecute, this.BonusExecute);
        NetController.RegisterHandler(NetMessagesTypes.ChangeBackground, this.ChangeBackground);

        standaloneGame.enemyGenerator.OnRunNewEnemy += OnStandaloneRunNewEnemy;
        standaloneGame.gun.OnShoot += OnStandaloneGameShoot;
        standaloneGame.OnChangeBackground += OnChangeBackgroundEvent;
        netGame.OnStandaloneTowerImpulse += NetGame_OnStandaloneTowerImpulse;

        // Every bonus in the dictionary forwards its executions to the peer.
        foreach (var bonus in standaloneGame.Bonuses)
        {
            bonus.Value.onExecute += Bonus_onExecute;
        }
    }

    /// <summary>
    /// Removing a delegate that is not attached does nothing in C#, so a second call, for example
    /// on a drop and then on destroy, has no further effect.
    /// </summary>
    public void UnsubscribeScene()
    {
        NetController.UnregisterHandler(NetMessagesTypes.Shoot);
        NetController.UnregisterHandler(NetMessagesTypes.RunNewEnemy);
        NetController.UnregisterHandler(NetMessagesTypes.ZombieJump);
        NetController.UnregisterHandler(NetMessagesTypes.ZombieDropShield);
        NetController.UnregisterHandler(NetMessagesTypes.ZombiePushOut);
        NetController.UnregisterHandler(NetMessagesTypes.ZombieKill);
        NetController.UnregisterHandler(NetMessagesTypes.ZombieEatHero);
        NetController.UnregisterHandler(NetMessagesTypes.TowerImpulse);
        NetController.UnregisterHandler(NetMessagesTypes.EndGame);
        NetController.UnregisterHandler(NetMessagesTypes.BonusExecute);
        NetController.UnregisterHandler(NetMessagesTypes.ChangeBackground);

        standaloneGame.enemyGenerator.OnRunNewEnemy -= OnStandaloneRunNewEnemy;
        standaloneGame.gun.OnShoot -= OnStandaloneGameShoot;
        standaloneGame.OnChangeBackground -= OnChangeBackgroundEvent;
        netGame.OnStandaloneTowerImpulse -= NetGame_OnStandaloneTowerImpulse;

        foreach (var bonus in standaloneGame.Bonuses)
        {
            bonus.Value.onExecute -= Bonus_onExecute;
        }

        // Local enemies stop reporting to the peer.
        foreach (var enemy in standaloneGame.enemyGenerator.Enemies)
        {
            // The per-enemy handlers were attached in OnStandaloneRunNewEnemy, and only to
            // RegularEnemy instances.
            RegularEnemy zombie = enemy as RegularEnemy;
            if (zombie != null)
            {
                zombie.OnJumpEvent -= Enemy_OnJumpEvent;
                zombie.OnDropShieldEvent -= Enemy_OnDropShield;
                zombie.OnKillEvent -= Enemy_OnKillEvent;
                zombie.OnPushOutEvent -= Enemy_OnPushOutEvent;
                zombie.OnEatHeroEvent -= Enemy_OnEatHeroEvent;
            }
        }

        // Mirrored enemies get their colliders disabled when spawned (see RunNewEnemy). Those
        // still in an active state get them back once syncing stops.
        foreach (var enemy in netGame.enemyGenerator.Enemies)
        {
            RegularEnemy zombie = enemy as RegularEnemy;
            if (zombie != null)
            {
                if (enemy.State.IsActiveState())
                {
                    enemy.GetComponent<Collider2D>().enabled = true;
                }
            }
        }
    }

    /// <summary>
    /// The shell ID goes with the shot so that later kill and push-out messages can name the same
    /// shell on the other side.
    /// </summary>
    void OnStandaloneGameShoot(Shell shell, Ninja.Direction direction, float speed)
    {
        ShootNetMsg msg = new ShootNetMsg()
        {
            Direction = direction,
            Speed = speed,
            ID = shell.ID
        };
        NetController.SendNetMsg(msg);
    }

    /// <summary>
    /// Only RegularEnemy spawns are mirrored; any other enemy type is neither announced nor
    /// watched.
    /// </summary>
    void OnStandaloneRunNewEnemy(Enemy enemy)
    {
        RegularEnemy zombie = enemy as RegularEnemy;
        if (zombie == null)
        {
            return;
        }
        zombie.OnJumpEvent += Enemy_OnJumpEvent;
        zombie.OnDropShieldEvent += Enemy_OnDropShield;
        zombie.OnKillEvent += Enemy_OnKillEvent;
        zombie.OnPushOutEvent += Enemy_OnPushOutEvent;
        zombie.OnEatHeroEvent += Enemy_OnEatHeroEvent;

        var msg = new RunNewEnemyNetMsg(zombie);
        NetController.SendNetMsg(msg);
    }

    void Bonus_onExecute(Bonus bonus, float coeff)
    {
        BonusExecuteNetMsg msg = new BonusExecuteNetMsg()
        {
            Type = bonus.Type,
            Coeff = coeff
        };
        NetController.SendNetMsg(msg);
    }

    /// <summary>
    /// The tower's current local y is sent with the direction, so the receiver can snap its copy to
    /// it before applying the impulse.
    /// </summary>
    void NetGame_OnStandaloneTowerImpulse(bool up)
    {
        TowerImpulseNetMsg msg = new TowerImpulseNetMsg()
        {
            Up = up,
            LocalY = standaloneGame.tower.transform.localPosition.y
        };
        NetController.SendNetMsg(msg);
    }

    void Enemy_OnEatHeroEvent(RegularEnemy enemy)
    {
        NetController.SendNetMsg(new ZombieEatHeroNetMsg(enemy));
    }

    void Enemy_OnPushOutEvent(Enemy enemy, Weapon shell)
    {
        NetController.SendNetMsg(new ZombiePushOutNetMsg(enemy, shell));
    }

    void Enemy_OnKillEvent(RegularEnemy enemy, Weapon shell)
    {
        NetController.SendNetMsg(new ZombieKillNetMsg(enemy, shell));
    }

    void Enemy_OnDropShield(RegularEnemy enemy)
    {
        NetController.SendNetMsg(new ZombieDropShieldNetMsg(enemy));
    }

    void Enemy_OnJumpEvent(RegularEnemy enemy)
    {
        NetController.SendNetMsg(new ZombieJumpNetMsg(enemy));
    }

    /// <summary>
    /// Only the background prefab name crosses the network.
    /// </summary>
    void OnChangeBackgroundEvent(SkinsSettingsModel.BackgroundSkin background)
    {
        NetController.SendNetMsg(new ChangeBackgroundNetMsg(background.PrefabName));
    }

    /// <summary>
    /// A remote shot is replayed on netGame's gun under the sender's shell ID. Its collider is
    /// disabled, so it does not hit anything here; its hits arrive as ZombieKill and ZombiePushOut
    /// messages instead.
    /// </summary>
    void Shoot(NetworkMessage netMsg)
    {
        ShootNetMsg msg = netMsg.ReadMessage<ShootNetMsg>();
        Shell shell = netGame.gun.Shoot(msg.Direction, msg.Speed, false);
        shell.ID = msg.ID;
        shell.GetComponent<Collider2D>().enabled = false;
    }
    void BonusExecute(NetworkMessage netMsg)
    {
        BonusExecuteNetMsg msg = netMsg.ReadMessage<BonusExecuteNetMsg>();

        // Bonus types that netGame does not have are ignored.
        if (netGame.Bonuses.ContainsKey(msg.Type))
        {
            Bonus bonus = netGame.Bonuses[msg.Type];
            bonus.Execute(msg.Coeff);
        }
    }
    void ChangeBackground(NetworkMessage netMsg)
    {
        ChangeBackgroundNetMsg msg = netMsg.ReadMessage<ChangeBackgroundNetMsg>();
        // The tower and the ground get the same background prefab.
        netGame.tower.GetComponent<BackgroundSkiner>().PathElement = msg.BackgroundPrefabName;
        netGame.ground.GetComponent<BackgroundSkiner>().PathElement = msg.BackgroundPrefabName;

        // Only standaloneGame's OnChangeBackground is forwarded, so raising it on netGame does not
        // echo back to the peer.
        netGame.RaiseOnChangeBackground();
    }
    public void RunNewEnemy(NetworkMessage netMsg)
    {
        RunNewEnemyNetMsg msg = netMsg.ReadMessage<RunNewEnemyNetMsg>();
        // The direction comes from the sign of x: x = 2 gives Right, while x = 0 or below gives
        // Left.
        var enemy = netGame.enemyGenerator.GenerateEnemy(
            msg.LocalPos.x > 0 ? Ninja.Direction.Right : Ninja.Direction.Left,
            0, msg.EnemyType, GenericTooer.ArrayToList(msg.Components));
        // x and y come from the sender, and the spawned enemy keeps its own z.
        enemy.transform.localPosition = new Vector3(msg.LocalPos.x, msg.LocalPos.y, enemy.transform.localPosition.z);
        enemy.Run();
        // The ID is copied so that later zombie messages can find this enemy with Enemies.Find.
        enemy.ID = msg.ID;

        if (enemy.HasEnemyComponent(EnemyComponents.Bomb))
        {
            enemy.GetEnemyComponent<EnemyBomb>(EnemyComponents.Bomb).HP = msg.BombHP;
        }

        // The mirrored enemy is driven only by messages, so its collider stays off until
        // UnsubscribeScene.
        enemy.GetComponent<Collider2D>().enabled = false;
    }

    public void ZombieJump(NetworkMessage netMsg)
    {
        ZombieJumpNetMsg msg = netMsg.ReadMessage<ZombieJumpNetMsg>();
        // List.Find gives null when no enemy has the ID, and the Unity bool check then drops the
        // message. The same pattern is used in the zombie handlers below.
        RegularEnemy zombie = netGame.enemyGenerator.Enemies.Find(e => e.ID == msg.ID) as RegularEnemy;
        if (zombie && zombie.Jump)
        {
            zombie.Jump.DoJump();
        }
    }

    public void ZombieDropShield(NetworkMessage netMsg)
    {
        ZombieDropShieldNetMsg msg = netMsg.ReadMessage<ZombieDropShieldNetMsg>();
        RegularEnemy zombie = netGame.enemyGenerator.Enemies.Find(e => e.ID == msg.ID) as RegularEnemy;
        if (zombie)
        {
            // A drop-shield message is applied by setting IsOverDeathPoint on the mirrored zombie.
            zombie.IsOverDeathPoint = true;
        }
    }

    public void ZombiePushOut(NetworkMessage netMsg)
    {
        ZombiePushOutNetMsg msg = netMsg.ReadMessage<ZombiePushOutNetMsg>();
        RegularEnemy zombie = netGame.enemyGenerator.Enemies.Find(e => e.ID == msg.ID) as RegularEnemy;
        // The shell is null when no shell has that ID, and it is still passed to PushOut.
        Shell shell = netGame.gun.Shells.Find(s => s.ID == msg.shellID);

        if (zombie)
        {
            zombie.PushOut(shell);
        }
    }

    public void ZombieKill(NetworkMessage netMsg)
    {
        ZombieKillNetMsg msg = netMsg.ReadMessage<ZombieKillNetMsg>();
        RegularEnemy zombie = netGame.enemyGenerator.Enemies.Find(e => e.ID == msg.ID) as RegularEnemy;
        // As in ZombiePushOut, a shell that is not found is passed to Kill as null.
        Shell shell = netGame.gun.Shells.Find(s => s.ID == msg.shellID);

        if (zombie)
        {
            zombie.Kill(shell);
        }
    }

    public void ZombieEatHero(NetworkMessage netMsg)
    {
        ZombieEatHeroNetMsg msg = netMsg.ReadMessage<ZombieEatHeroNetMsg>();
        RegularEnemy zombie = netGame.enemyGenerator.Enemies.Find(e => e.ID == msg.ID) as RegularEnemy;

        if (zombie)
        {
            zombie.EatHero();
        }
    }

    void TowerImpulse(NetworkMessage netMsg)
    {
        TowerImpulseNetMsg msg = netMsg.ReadMessage<TowerImpulseNetMsg>();
        // The tower is snapped to the sender's y before the impulse, so the two copies do not
        // drift apart.
        netGame.tower.transform.localPosition = new Vector3(netGame.tower.transform.localPosition.x, msg.LocalY, netGame.tower.transform.localPosition.z);
        netGame.tower.Impulse(msg.Up);
    }

    void EndGame(NetworkMessage netMsg)
    {
        EndGameNetMsg msg = netMsg.ReadMessage<EndGameNetMsg>();
        // EnemyWin is the peer's own win flag, and EndNetGame acts only when the peer did not win.
        netGame.EndNetGame(msg.EnemyWin, msg.EnemyDeathType);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Handlers are removed on destroy, so no network callbacks reach a destroyed controller.
        UnsubscribeScene();
    }
}
