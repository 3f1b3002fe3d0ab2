/*
 * Runs one match of the Ninja game. Start builds modifiers, bonuses, skins and the waves
 * controller, preloads windows, and then either runs the first-game tutorial or calls
 * StartActions. New games go through InitNewGame, which chooses the score calculator and
 * background, and then ReInitAll, which resets every component. Movement begins on the first gun
 * shot, through one-shot handlers that unsubscribe themselves. Wave changes come in through
 * OnWaveWillChange and OnWaveChanged. Fail and Win end the match; both are guarded by isGameEnded,
 * release the bonuses, and route to the continue window, the main menu or the lobby.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Ninja
{
	/// <summary>
	/// State is exposed through read-only properties over protected fields. Progress is reported
	/// through events that are raised only when they have subscribers.
	/// </summary>
	public class Game : MonoBehaviourEx
	{
		public event Action OnStart;

		public BotPlayer netBotPlayer;

		public BotPlayer botPlayer;

		/// <summary>
		/// Set by StartNewGameWithBot and cleared by every ReInitAll, so any restart turns bot play
		/// off.
		/// </summary>
		public bool BotPlaying;

		/// <summary>
		/// Set by StartNewGameWithAbsoluteBot and cleared by ReInitAll, together with the wave and
		/// enemy handlers that mode adds.
		/// </summary>
		public bool AbsoluteBotPlaying;

        public Tower tower;
		public Transform ground;
        public NinjaHero hero;
        public NinjaShooterController gun;

        public AutoShoot autoShoot;
        public ZombieHeroController zombieHeroController;

        public EnemyGenerator enemyGenerator;

		[System.NonSerialized]
		public GameMode gameMode;
		/// <summary>
		/// Not serialized, so Awake reads whatever netMode holds when it runs, not an Inspector
		/// value.
		/// </summary>
		[System.NonSerialized]
		public NetMode netMode;

        /// <summary>
        /// Keyed by bonus type and filled by FillBonuses. A later child bonus of the same type
        /// replaces an earlier one.
        /// </summary>
        [System.NonSerialized]
        public Dictionary<BonusTypes, Bonus> Bonuses = new Dictionary<BonusTypes, Bonus>();
		public event Action<bool, DeathType> OnGameEnd;

        public event Action<Enemy> OnEnemyDied;
        public event Action<Enemy> OnEnemyFailed;

		/// <summary>
		/// At the time when the new wave begins to appear background, enemy, etc.
		/// </summary>
		public event Action<int> OnNewWavePreInit;

		/// <summary>
		/// When the moment comes when the enemy can appear.
		/// </summary>
		public event Action OnNewWave;

        public event Action<SkinsSettingsModel.BackgroundSkin> OnChangeBackground;

        public event Action OnChangeBackgroundColor;
        public NewWaveBanner newWaveBanner;
        public bool NetScene;

        protected GameInterfaceView gameInterface;
        [System.NonSerialized]
        public TutorialInterfaceWindow TutorialInterfaceWindow;
        [System.NonSerialized]
        public MainMenuView MainMenuView;
        public bool IsClassicGame
        {
            get { return gameMode == GameMode.Classic && netMode == NetMode.Standalone; }
        }

        public GameInterfaceView GameInterface
        {
            get { return gameInterface; }
        }

        /// <summary>
        /// Set by Fail and Win and cleared only by ReInitAll, so a second end call in the same game
        /// returns at once.
        /// </summary>
        protected bool isGameEnded;
        public bool IsGameEnded
        {
            get { return isGameEnded; }
        }

        /// <summary>
        /// Stamped only when ReInitAll starts a new game. Continued games keep it, so net analytics
        /// report the duration since the game first started.
        /// </summary>
        protected DateTime startTime;

        protected static Game standaloneInstance;
        public static Game StandaloneInstance
        {
            get { return standaloneInstance; }
        }

        protected bool isInited;
        public bool IsInited
        {
            get { return isInited; }
        }

        protected HeroModifiers heroModifiers;
		public HeroModifiers HeroModifiers
		{
			get { return heroModifiers; }
		}

        /// <summary>
        /// InitNewGame sets this true only for standalone games. ShowAfterFailWindow clears it, so
        /// a game offers a continue at most once.
        /// </summary>
        protected bool isPossibleContinueAfterFail = true;
        public bool IsPossibleContinueAfterFail
        {
            get { return isPossibleContinueAfterFail; }
        }

        public event Action<MainMenuView> OnShowMainMenuWindow;

        protected WavesController wavesController;
        public WavesController WavesController
        {
            get { return wavesController; }
        }

        protected ScoreCalculate scoreCalculate;
        public ScoreCalculate ScoreCalculate
        {
            get { return scoreCalculate; }
        }

        public event Action OnNetGameEnd;

        public event Action<GameInterfaceView> OnShowGameInterfaceWindow;

        public event Action<BonusTypes> OnBonusExecute;

        protected SkinsSettingsModel skinSettings;
        public SkinsSettingsModel SkinSettings
        {
            get { return skinSettings; }
        }

		public Camera CameraSettings
		{
			get
			{
				// Looks up the tk2dCamera component on every read.
				return SceneLayer.mainCamera.GetComponent<tk2dCamera>().ScreenCamera;
			}
		}

        public GameObject newSkinScreenshotPrefab;
        public GameObject recordScreenshotPrefab;

        protected override void Awake()
        {
            base.Awake();
            if (netMode == NetMode.Standalone)
            {
                standaloneInstance = this;
            }
        }

		/// <summary>
		/// The order here matters. heroModifiers must exist before any InitBonuses call resets it,
		/// and skinSettings must be loaded before RaiseOnChangeBackground reads its current
		/// background.
		/// </summary>
		void Start()
		{
            PeriodicBonusController pbController = PeriodicBonusController.Instance;
            RateMeController rmController = RateMeController.Instance;
            LikeController likeController = LikeController.Instance;
			heroModifiers = new HeroModifiers();
            FillBonuses();
            skinSettings = CurrentGameState.Instance.GetModel<SkinsSettingsModel>("Settings.SkinsSettings");

            PreloadWindows();

            // Gives WavesController a value before any game starts. InitNewGame replaces it for
            // each new game.
            wavesController = new WavesController(this);

            tower.Init();
			hero.Init();
            hero.SetActiveMode(true);
            zombieHeroController.Init();
            zombieHeroController.SetActiveMode(false);
            gun.Init(this);
            enemyGenerator.SmallInit(this);
            newWaveBanner.Initialize(ground.position);

			// Subscribes before Connect, so the handler is in place whenever the connection result
			// arrives.
			AchievementsManager.OnConnected += OnGameServiceConnected;
			InstancesManager.AchievementsManager.Connect();

            if (PlayerController.Instance.PlayerInfo.TutorialCompleted)
            {
                TutorialController.ResolveAll();
            }

            RaiseOnChangeBackground();

            // The tutorial path only shows the game interface. Otherwise StartActions(false)
            // prepares the scene and opens the main menu.
            if (TutorialController.IsTutorialActive(TutorialStageModel.RunningArea.BeforeFirstGame))
            {
                TutorialController.ExecuteCurrent();
                ShowGameInterface();
            }
            else
            {
                StartActions(false);
            }

            isInited = true;
        }

		public void RaiseOnChangeBackground()
		{
			if (OnChangeBackground != null)
			{
				OnChangeBackground(skinSettings.CurrentBackgroundPrefab);
			}
		}

        void PreloadWindows()
        {
            InstancesManager.WindowsManager.PreloadWindow(new FailTapStarter(this));
            InstancesManager.WindowsManager.PreloadWindow(new ShowTapsStarter(this));
            InstancesManager.WindowsManager.PreloadWindow(new GameInterfaceStarter(this));
            InstancesManager.WindowsManager.PreloadWindow(new PauseStarter(true));
            InstancesManager.WindowsManager.PreloadWindow(new MainMenuStarter());
        }

		/// <summary>
		/// The handler unsubscribes only on success, so a failed connection leaves it attached for
		/// a later result.
		/// </summary>
		void OnGameServiceConnected(bool res)
		{
			if (res)
			{
				AchievementsManager.OnConnected -= OnGameServiceConnected;
				PlayerController.Instance.PlayerInfo.Name = InstancesManager.AchievementsManager.GetUserName();
				if (PlayerController.Instance.PlayerInfo.AutoSave)
				{
					InstancesManager.PlayersManager.Sync();
				}
			}
		}

        public void FillBonuses()
        {
          
            // Each bonus also gets a back reference to this game.
            Bonus[] bonuses = gameObject.GetComponentsInChildren<Bonus>();
            for (int i = 0; i < bonuses.Length; i++)
            {
                Bonuses[bonuses[i].Type] = bonuses[i];
                bonuses[i].gameController = this;
            }
        }
       
        /// <summary>
        /// Prepares the scene: resets bonuses, generator, tower, hero and gun, and places one enemy
        /// on each side. With startGame set, the first-shot hookup waits until the fade window
        /// closes, if one is open.
        /// </summary>
        public void StartActions(bool startGame)
        {
            InitBonuses(true);
            enemyGenerator.Init(this);
            tower.ReInit();
            tower.OnPositionChanged += tower_OnPositionChanged;
            hero.ReInit();
			hero.OnEnemyArrived += hero_OnEnemyArrived;
            gun.ReInit();
            enemyGenerator.GenerateEnemy(Direction.Left, 5f);
            enemyGenerator.GenerateEnemy(Direction.Right, 5f);
  
            if (startGame)
            {
                InitNewGame();
				if (FadingView.CurrentWindow != null)
				{
					FadingView.CurrentWindow.OnWindowClosed += Fade_OnWindowClosed;
				}
				else
				{
	            	ShowGameInterface();
	                gun.OnShoot += hero_OnShoot;
	            }
			}
			else
			{
				ShowMainMenuWindow();
			}
		}

		void Fade_OnWindowClosed(ViewController wnd)
		{
			wnd.OnWindowClosed -= Fade_OnWindowClosed;
			ShowGameInterface();
			gun.OnShoot += hero_OnShoot;
		}

        /// <summary>
        /// InitNewGame runs first because it builds the scoreCalculate that the rest uses.
        /// hero_OnShoot is attached after ReInitAll, because ReInitAll detaches it; this leaves
        /// exactly one subscription.
        /// </summary>
        public void StartNewGame()
        {
            InitNewGame();
            ReInitAll(true);
            gun.OnShoot += hero_OnShoot;
            InstancesManager.CleanUp();
        }

        public void StartNewGameWithBot()
        {
            StartNewGame();
            // Uses the first bot preset in the group. BotPlaying is set after StartNewGame because
            // ReInitAll clears it.
            botPlayer.Init(CurrentGameState.Instance.GetAllModelsInGroup<BotPresetModel>(BotPresetModel.Path)[0]);
            botPlayer.StartShoot();     
            BotPlaying = true;
        }

        /// <summary>
        /// The absolute bot does not wait for a shot. StartRun runs now and again on every
        /// OnNewWave, each enemy already present is killed, and new regular enemies are killed as
        /// soon as they drop their shield.
        /// </summary>
        public void StartNewGameWithAbsoluteBot()
        {
            StartNewGame();
            botPlayer.StartAbsoluteBot();
            enemyGenerator.OnRunNewEnemy += OnRunNewEnemy;
            AbsoluteBotPlaying = true;
            OnNewWave += StartRun;
            StartRun();
            for (int i = 0; i < enemyGenerator.Enemies.Count; i++)
            {
                enemyGenerator.Enemies[i].Kill(gun.ShellSkiner.GetShell());
            }
        }

        /// <summary>
        /// Only RegularEnemy instances get the shield handler; other enemy types are ignored.
        /// </summary>
        void OnRunNewEnemy(Enemy enemy)
        {
            var rEnemy = enemy as RegularEnemy;
            if (rEnemy == null) { return; }
            rEnemy.OnDropShieldEvent += OnDropShieldEvent;
        }

        void OnDropShieldEvent(RegularEnemy rEnemy)
        {
            // The handler detaches before the kill, so each enemy is handled once.
            rEnemy.OnDropShieldEvent -= OnDropShieldEvent;
            rEnemy.Kill(gun.ShellSkiner.GetShell());
        }

        private void InitNewGame()
        {
            FindObjectOfType<UICamera>().allowMultiTouch = true;
            // The score calculator is chosen by mode, and Zombie takes precedence. Zombie in net
            // mode gives ZombieScoreCalculate, Classic in net mode gives EloScroreCalculate, and
            // Classic standalone gives FullNinjaScoresCalculate.
            if (gameMode == GameMode.Zombie)
            {
                scoreCalculate = new ZombieScoreCalculate();
            }
            else if (netMode == NetMode.Net)
            {
                scoreCalculate = new EloScroreCalculate(this);
            }
			else
			{
				scoreCalculate = new FullNinjaScoresCalculate(this);
			}

            wavesController = new WavesController(this);
            ChangeBackground();
            // Only standalone games may offer a continue after a fail.
            isPossibleContinueAfterFail = netMode == NetMode.Standalone ? true : false;
        }
        private void ReInitAll(bool newGame)
        {
            // Serves both new and continued games. newGame decides the run counter, the enemy
            // generator reset, the first-shot hookup and the slow start.
            if (OnStart != null)
            {
                OnStart();
            }
            if (newGame)
            {
				PlayerController.Instance.PlayerInfo.GameRunCount++;
            }
            BotPlaying = false;
            AbsoluteBotPlaying = false;
            // Removing the bot and first-shot handlers here keeps repeated restarts from stacking
            // subscriptions.
            enemyGenerator.OnRunNewEnemy -= OnRunNewEnemy;
            OnNewWave -= StartRun;
            gun.OnShoot -= hero_OnShoot;
            isGameEnded = false;
            tower.ReInit();
            hero.ReInit();
            gun.ReInit();
			// A Game in net mode that is not a NetGame shifts the ground's x position to -75.
			// Standalone games and NetGame instances keep it at 0.
			ground.localPosition = new Vector3(((netMode == NetMode.Net) && !(this is NetGame) ? -75 : 0), ground.localPosition.y, ground.localPosition.z);
            InitBonuses(newGame);
            // Every enemy is cleared, even on a continue, so play restarts from an empty field.
            enemyGenerator.DestroyAllEnemiesAndStopGenerate();
            // Classic mode enables the ninja hero and waits for a shot. Any other mode enables the
            // zombie hero and starts auto-shooting and running immediately.
            if (gameMode == GameMode.Classic)
            {
	            enemyGenerator.ReInit(newGame);
	            hero.SetActiveMode(true);
				zombieHeroController.SetActiveMode(false);
	            // A continued game reconnects the first-shot start; a new game is connected by
	            // StartActions, the fade callback or StartNewGame.
	            if (!newGame)
				{
	                gun.OnShoot += hero_OnShoot;
	            }
	            enemyGenerator.EnemyGeneratorStatistics.Init(enemyGenerator);

            }
            else
            {
                autoShoot.StartShoot();
                hero.SetActiveMode(false);
				zombieHeroController.SetActiveMode(true);
                zombieHeroController.StartRun();
            }
            if (newGame)
            {
                // Only new games ramp time up from 0.1 to 1. A continue keeps the scale that Fail
                // left at 1.
                GameTimeManager.SlowStart(PlayerController.Instance.PlayerInfo.Settings.SlowStartTime, 0.1f);
                startTime = DateTime.Now;
            }

            ShowGameInterface();
        }

        void OnFadeWindowClosed(ViewController viewController)
        {
            FadingView.CurrentWindow.OnWindowClosed -= OnFadeWindowClosed;
            gun.OnShoot += hero_OnShoot;
        }
       
        protected void InitBonuses(bool newGame)
        {
            // Modifiers are reset before the bonuses re-initialise.
            heroModifiers.Reset();
            foreach (var bonus in Bonuses.Values)
            {
                bonus.Init(newGame:newGame, netGame: this is NetGame);
                // Removing before adding keeps exactly one callback per bonus across repeated
                // InitBonuses calls.
                bonus.onExecute -= OnBonusExecuteCallback;
                bonus.onExecute += OnBonusExecuteCallback;
            }
        }

        void OnBonusExecuteCallback(Bonus bonus, float bonusLvl)
        {
            if (OnBonusExecute != null)
            {
                OnBonusExecute(bonus.Type);
            }
        }
        public void OnWaveWillChange(int wave)
        {
			if (OnNewWavePreInit != null)
			{
				OnNewWavePreInit(wave);
			}
        }

        /// <summary>
        /// Only standalone games react here. Enemies are blown up, generation stops, and the tower
        /// stops and moves up over timeToDelayMove. OnNewWave fires after 0.5 seconds and
        /// StartAfterOnWaveChanged after 1 second, so subscribers hear of the wave before enemies
        /// resume.
        /// </summary>
        public void OnWaveChanged(int wave)
        {
            if (netMode == NetMode.Standalone)
            {
                ChangeBackgroundColor();
                var timeToDelayMove = 1f;
                Debug.Log(String.Concat("# wave ", wave));

				ShowNewWaveBanner(wave);

                enemyGenerator.BlowUp();
				enemyGenerator.StopGenerate();
				tower.StopMove();
                tower.MoveUp(timeToDelayMove);
                tower.OnWaveChanged();

				var wavesInfo = wavesController.GetCurWaveInfo<WavesSettingsModel.WaveNinjaInfo>();

				// A boss wave switches background only when the current background does not
				// already list that boss.
				if (wavesInfo.IsBossLevel()
                    && !skinSettings.CurrentBackgroundPrefab.PossibleBossTypes.Contains(wavesInfo.Boss))
                {
                    ChangeBackgroundForBoss(wavesInfo.Boss);
                }
				
				LeanTween.delayedCall(
					gameObject, 
					timeToDelayMove, 
					StartAfterOnWaveChanged);
                LeanTween.delayedCall(
					gameObject, 
					0.5f, 
					() =>
                    {
						if (OnNewWave != null)
						{
							OnNewWave();
						}
					});
			}
        }

        /// <summary>
        /// The top panel is hidden until the banner reports it has hidden. NewWaveBanner_OnHide
        /// then restores the panel and detaches itself.
        /// </summary>
        protected void ShowNewWaveBanner(int wave)
        {
            if (gameInterface != null)
            {
                gameInterface.SetTopPanelVisible(false);
            }
            newWaveBanner.OnHide += NewWaveBanner_OnHide;
            newWaveBanner.Show(wave);
            if (netMode == NetMode.Standalone)
            {
                InstancesManager.AudioManager.PlaySoundInGroup("Sounds", "new_wave");
            }
        }

        void NewWaveBanner_OnHide(NewWaveBanner newWaveBanner)
        {
            newWaveBanner.OnHide -= NewWaveBanner_OnHide;
            if (gameInterface != null)
            {
                gameInterface.SetTopPanelVisible(true);
            }
        }

        /// <summary>
        /// In classic mode the enemies run at once, but the tower waits for the next shot. The
        /// zombie mode repeats the clear and restarts its auto-shooting run.
        /// </summary>
        private void StartAfterOnWaveChanged()
        {
            if (gameMode == GameMode.Classic)
            {
                gun.OnShoot += hero_OnShoot_AfterOnWaveChanged;
                enemyGenerator.StartRunEverybody(false);
            }
            else
            {
                enemyGenerator.BlowUp();
                enemyGenerator.StopGenerate();
                autoShoot.StartShoot();
				zombieHeroController.StartRun();
            }
        }

        public void hero_OnShoot_AfterOnWaveChanged(Shell shell, Direction direction, float speed)
        {
            // A one-shot handler that detaches itself so that only the first shot after a wave
            // starts the tower.
            gun.OnShoot -= hero_OnShoot_AfterOnWaveChanged;
          
			StartTowerMove();
        }
		
        protected void ChangeBackground()
        {
            skinSettings.SetRandomBackgroundPrefabName();
            RaiseOnChangeBackground();
        }

        /// <summary>
        /// Picks the first background prefab whose possible bosses include this type and falls back
        /// to index 0 when none does. If prefabs 0 and 1 lack the boss and prefab 2 has it, index 2
        /// is used.
        /// </summary>
        protected void ChangeBackgroundForBoss(EnemyTypes bossType)
        {
            int index = 0;
            for (int i = 0; i < skinSettings.BackgroundPrefabs.Count; i++)
            {
                if(skinSettings.BackgroundPrefabs[i].PossibleBossTypes.Contains(bossType))
                {
                    index = i;
                    break;
                }
            }
            skinSettings.SetBackgroundPrefab(index);
            RaiseOnChangeBackground();
            tower.OnWaveChanged();
        }

        protected void ChangeBackgroundColor()
        {
            skinSettings.SetRandomBackgroundColor();
            if (OnChangeBackgroundColor != null)
            {
                OnChangeBackgroundColor();
            }
        }

        void ShowGameInterface()
        {
            // The classic tap windows are created anew on every call. The game interface is
            // created once and re-initialised afterwards.
            if (gameMode == GameMode.Classic)
            {
                InstancesManager.WindowsManager.CreateWindow(new ShowTapsStarter(this)).View.Show();
                InstancesManager.WindowsManager.CreateWindow(new FailTapStarter(this)).View.Show();
            }
			if (gameInterface == null)
			{
	            gameInterface = InstancesManager.WindowsManager.CreateWindow<GameInterfaceView>(new GameInterfaceStarter(this)).View;
			}
			else
			{
				gameInterface.Init();
			}
			gameInterface.Show();
            if (TutorialController.IsTutorialActive(TutorialStageModel.RunningArea.BeforeFirstGame))
            {
                TutorialInterfaceWindow = InstancesManager.WindowsManager.CreateWindow(new TutorialInterfaceStarter()).View as TutorialInterfaceWindow;
                TutorialInterfaceWindow.Show();
            }
            if (OnShowGameInterfaceWindow != null)
            {
                OnShowGameInterfaceWindow(gameInterface);
            }
		}

        void hero_OnShoot(Shell shell, Direction direction, float speed)
        {
            // A one-shot start: it detaches before StartRun, so later shots do not restart the
            // run.
            gun.OnShoot -= hero_OnShoot;
            StartRun();
        }

        void StartRun()
        {
            StartTowerMove();
          
            enemyGenerator.StartRunEverybody(false);
            // The slow-motion start runs only while the gun reports no first shot, as on the
            // absolute-bot path.
            if (!gun.IsFirstShootDone)
            {
                GameTimeManager.SlowStart(PlayerController.Instance.PlayerInfo.Settings.SlowStartTime, 0.1f);
            }
        }
        
        /// <summary>
        /// Clears the field and lifts the tower, then runs Win through a LeanTween delayed call.
        /// Win's isGameEnded check drops any repeated call.
        /// </summary>
        public void NetWin()
        {
            enemyGenerator.BlowUp();
            enemyGenerator.StopGenerate();
            tower.StopMove();
            tower.MoveUp(1f);
            LeanTween.delayedCall(gameObject, () => Win(), 1);
        }

        private void Win()
        {
            if (isGameEnded) { return; }
            isGameEnded = true;
            if (OnGameEnd != null)
            {
                OnGameEnd(true, DeathType.None);
            }
            // The scale is set to 1 directly, because a win may arrive during slow motion.
            Time.timeScale = 1;

            // The Elo score is captured before EndGame updates it, so the analytics can report the
            // change.
            int oldRate = PlayerController.Instance.PlayerInfo.EloScore;
            scoreCalculate.EndGame(true);

            NetGameEndAnalytics(oldRate, 1); //WIN

            // Clearing the event drops every OnBonusExecute subscriber at once; the bonuses are
            // detached at the end.
            OnBonusExecute = null;

            if (gameInterface != null)
            {
				gameInterface.Close();
            }
            if (netMode == NetMode.Net)
            {
                ShowLobby(true);
            }
            else
            {
                ShowMainMenu(true);
            }
            foreach (var item in Bonuses.Values)
            {
                item.DeInit();
                item.onExecute -= OnBonusExecuteCallback;
            }
        }

        protected void NetGameEndAnalytics(int prevElo, int result)
        {
            DevToDev.CustomEventParams pars = new DevToDev.CustomEventParams();
            pars.AddParam("Result", result);
            pars.AddParam("PvpRate", PlayerController.Instance.PlayerInfo.EloScore);
            pars.AddParam("PvpRateDiff", PlayerController.Instance.PlayerInfo.EloScore - prevElo);
            // Duration is measured from startTime in real seconds.
            pars.AddParam("Duration", (float)(DateTime.Now - startTime).TotalSeconds);
            pars.AddParam("Shots", gun.TotalShots);
            // Expects an EloScroreCalculate; called only for net matches.
            var scores = scoreCalculate as EloScroreCalculate;
            var bonusUses = scores.BonusUses;
            foreach (var item in bonusUses.Keys)
            {
                pars.AddParam(item.ToString(), bonusUses[item]);
            }
            DevToDev.Analytics.CustomEvent("PVP_End", pars);
        }

        protected void tower_OnPositionChanged(Tower.TowerPosition pos)
        {
            // Only the Fall position ends the game; other tower positions are ignored.
            if (pos == Tower.TowerPosition.Fall)
            {
                Fail(DeathType.TowerFall);
            }
        }

        protected void hero_OnEnemyArrived()
        {
            // In classic mode an arriving enemy kills the hero. In other modes the tower falls,
            // shooting stops, and after 1 second the waves controller is told the hero died.
            if (gameMode == GameMode.Classic)
            {
                Fail(DeathType.Zombie);
            }
            else
            {
                tower.FailFall(30);
                autoShoot.StopShoot();
                LeanTween.delayedCall(1, 
					() =>
					{
						wavesController.OnHeroDiedZombieMode();
                	});
            }
        }
        protected void StartTowerMove()
        {
            // The tower moves only in standalone games.
            if (netMode == NetMode.Standalone)
            {
                tower.StartMove();
            }
        }
		
        public DeathType deathType;

        public virtual void Fail(DeathType deathType)
        {
            if (isGameEnded) { return; }
            isGameEnded = true;
            this.deathType = deathType;
            // Cancels any slow-motion tween and brings the scale back to 1.
            GameTimeManager.StopSlow();

            int oldRate = 0;
            // Only non-classic games need the old Elo score for the net analytics.
            if (!IsClassicGame)
            {
                oldRate = PlayerController.Instance.PlayerInfo.EloScore;
            }            
            // Shells still in flight count as failed shots before the best is taken, as in Win.
            gun.DestroyAllShells();
            // The order is fixed: shells are cleared, then the score closes, then the analytics,
            // achievements and quest notifications fire, then the interface closes, the tower
            // falls and OnGameEnd is raised.
            scoreCalculate.EndGame(false);
            if (IsClassicGame)
            {
                var scores = scoreCalculate as FullNinjaScoresCalculate;
                var bonusUses = scores.BonusUses;

                // The battle counter is incremented before the statistics are generated, so the
                // event counts this battle.
                PlayerController.SingleBattlesNum++;
                DevToDev.Analytics.CustomEvent("Battle_End", GenerateDeathStatistics(new DevToDev.CustomEventParams()));
               
            }
            else if (netMode == NetMode.Net)
            {
                NetGameEndAnalytics(oldRate, 0);
            }
            AchievementsController.Instance.DoForAchieve<AchieveCounterData>(AchievementTypes.Fail, (AchieveCounterData d) =>
                {
                    d.AddValue(1);
                });
            QuestController.Instance.Notify("Fail");
            if (gameInterface != null)
            {
                gameInterface.Close();
            }
			RateMeController.Instance.Death();
			tower.FailFall(30);
            if (OnGameEnd != null)
            {
                OnGameEnd(false, deathType);
            }
            // The after-fail window opens after 1 second of real time, ignoring the time scale.
            LeanTween.delayedCall(1f, () => ShowAfterFailWindow()).setIgnoreTimeScale(true);
            foreach (var item in Bonuses.Values)
            {
                item.DeInit();
                item.onExecute -= OnBonusExecuteCallback;
            }
        }

        /// <summary>
        /// Expects a FullNinjaScoresCalculate. Each used bonus gets a _Used count and a _Killed
        /// count, with 0 when it has no kills. Hits are TotalShots minus FailedShots, so 40 shots
        /// with 6 failed give 34.
        /// </summary>
        public DevToDev.CustomEventParams GenerateDeathStatistics(DevToDev.CustomEventParams pars)
        {
            var scores = scoreCalculate as FullNinjaScoresCalculate;
            var bonusUses = scores.BonusUses;
            Dictionary<string, float> bonusData = new Dictionary<string, float>();
            foreach (var item in bonusUses.Keys)
            {
                pars.AddParam(item.ToString() + "_Used", bonusUses[item]);
                pars.AddParam(item.ToString() + "_Killed", scores.BonusKills.ContainsKey(item) ? scores.BonusKills[item] : 0);
            }
            pars.AddParam("Wave_Points", scores.Score);
            pars.AddParam("Wave_Shots", gun.TotalShots);
            pars.AddParam("Hits", gun.TotalShots - gun.FailedShots);
            pars.AddParam("SingleBattles", PlayerController.SingleBattlesNum);
            pars.AddParam("PvpBattles", PlayerController.PvpBattlesNum);
            pars.AddParam("Wave", wavesController.CurrentWave);
            pars.AddParam("IsTopScore", scores.IsNewRecord ? 1 : 0);
            pars.AddParam("MaxCombo", scores.MaxCombo);
            pars.AddParam("Coins", scores.GoldCollected);
            pars.AddParam("XP", scores.xpAdd);
            pars.AddParam("Kills", scores.KillsCount);

            pars.AddParam("Reason", deathType.ToString());
            pars.AddParam("Skin", hero.Skin.Name.ToString());
            return pars;
        }
        void ShowAfterFailWindow()
        {
			// A continue needs permission and a wave above ContinueAfterFailMinLevel. With a
			// minimum of 3, wave 4 offers a continue but wave 3 goes to the menu or lobby.
			if (IsPossibleContinueAfterFail && wavesController.CurrentWave > PlayerController.Instance.PlayerInfo.Settings.ContinueAfterFailMinLevel)
			{
				ShowContinueWindow();	
			}
			else if (netMode == NetMode.Net)
			{
				ShowLobby();
			}
			else
			{
				ShowMainMenu();
			}
			
			// Cleared whichever window opens, so a second fail in the same game skips the continue
			// offer.
			isPossibleContinueAfterFail = false;
        }

		private void ShowContinueWindow()
		{
			var continuePlayV = InstancesManager.WindowsManager.CreateWindow(new ContinuePlayStarter()).View as ContinuePlayView;
			// Without activeStrips the window is destroyed unshown and the main menu follows.
			if (continuePlayV.activeStrips)
			{
				continuePlayV.OnWindowClosed += OnDestroyContinuePlayWindow;
				continuePlayV.Show();
			}
			else
			{
				continuePlayV.DestroyWindow();
				ShowMainMenu();
			}
		}
		
        void OnDestroyContinuePlayWindow(ViewController window)
        {
            window.OnWindowClosed -= OnDestroyContinuePlayWindow;
            // Accepting a continue resets the scene without a new game and spawns one zombie enemy
            // on a random side.
            if ((window as ContinuePlayView).resultContinuePlay)
            {
                ReInitAll(false);
                var look = Randomizer.GetRandBool() ? Direction.Left : Direction.Right;
                var enemy = enemyGenerator.GenerateEnemy(look, 4f, EnemyTypes.Zombie);
            }
            else
            {
                ShowMainMenu();
            }
        }

        public void ShowMainMenu(bool win = false) //OK Menu
        {
			// A net game that still has a calculator first shows the net end window, then the
			// lobby once that window is destroyed. Otherwise, after 2 seconds, a new top value
			// window opens, followed by the main menu.
			if (netMode == NetMode.Net && scoreCalculate != null)
			{
	            var netGameEndV = InstancesManager.WindowsManager.CreateWindow(new NetGameEndStarter(scoreCalculate as EloScroreCalculate)).View;
	            netGameEndV.OnWindowDestroyed += NetGameEnd_OnWindowDestroyed;
	            netGameEndV.Show();
			}
			else
			{
				LeanTween.delayedCall(2, () =>
				{
					// scoreCalculate is read when the delayed call runs, not when ShowMainMenu is
					// called.
					var newTop = InstancesManager.WindowsManager.CreateWindow(null, new NewTopValueStarter(scoreCalculate as FullNinjaScoresCalculate)).View;
					newTop.Show();
					newTop.OnWindowClosed += 
					(vc) =>
					{
						ShowMainMenuWindow();
				    };
				});
			}
        }

        public void ShowLobby(bool win = false) //OK Lobby
        {
			// Without a calculator, or outside net mode, the lobby opens directly.
			if (netMode == NetMode.Net && scoreCalculate != null)
			{
	            var netGameEndV = InstancesManager.WindowsManager.CreateWindow(new NetGameEndStarter(scoreCalculate as EloScroreCalculate)).View;
	            netGameEndV.OnWindowDestroyed += NetGameEnd_OnWindowDestroyed;
	            netGameEndV.Show();
			}
            else
            {
                ShowLobbyWindow();
            }
        }

        void NetGameEnd_OnWindowDestroyed(ViewController wnd)
        {
            wnd.OnWindowDestroyed -= NetGameEnd_OnWindowDestroyed;
            ShowLobbyWindow();
        }

		void ShowMainMenuWindow()
		{
			// The menu receives the calculator before it is cleared. A null scoreCalculate makes
			// AddEnemy, FailEnemy and AddZombieScores skip scoring.
			MainMenuView = InstancesManager.WindowsManager.CreateWindow(new MainMenuStarter(this, scoreCalculate)).View as MainMenuView;
			MainMenuView.Show();
			scoreCalculate = null;
            if (TutorialController.IsTutorialActive(TutorialStageModel.RunningArea.Any))
            {
                TutorialController.ExecuteCurrent();
                TutorialInterfaceWindow = InstancesManager.WindowsManager.CreateWindow(new TutorialInterfaceStarter()).View as TutorialInterfaceWindow;
                TutorialInterfaceWindow.Show();
            }
            if (OnShowMainMenuWindow != null)
            {
                OnShowMainMenuWindow(MainMenuView);
            }
        }

        void ShowLobbyWindow()
        {
            InstancesManager.WindowsManager.CreateWindow(new LobbyStarter(this)).View.Show();
            // The calculator is cleared and OnNetGameEnd is raised after the lobby is shown.
            scoreCalculate = null;
            if (OnNetGameEnd != null)
            {
                OnNetGameEnd();
            }
        }

        /// <summary>
        /// when all shells of enemy put in
        /// </summary>
        /// <param name="src"></param>
        /// <param name="scores"></param>
        public virtual void AddEnemy(Enemy src, int scores = 1)
        {
            // In classic mode the tower gets an impulse, the waves and listeners are told, and the
            // score goes to SuccessShoot when scores is 1 and to SuccessShootBoss otherwise; 5
            // calls SuccessShootBoss(5). In other modes this call ends the game as a ninja death.
            if (gameMode == GameMode.Classic)
            {
                tower.Impulse(true);
                wavesController.OnEnemyDied(src);
				if (OnEnemyDied != null)
				{
					OnEnemyDied(src);
				}
                if (scoreCalculate != null)
                {
					 if (scores == 1)
					 {
					 	(scoreCalculate as NinjaScoresCalculate).SuccessShoot(scores);
					 }
					 else
					 {
						(scoreCalculate as NinjaScoresCalculate).SuccessShootBoss(scores);
					 }
                }
            }
            else
            {
                autoShoot.StopShoot();
                Fail(DeathType.Ninja);
            }
        }
        /// <summary>
        /// when enemy flew away
        /// </summary>
        /// <param name="src"></param>
        public virtual void FailEnemy(Enemy src)
        {
            // Only classic mode counts a flown-away enemy as a failed shot. Other modes ignore it.
            if (gameMode == GameMode.Classic)
            {
                if (OnEnemyFailed != null)
				{
					OnEnemyFailed(src);
				}
                if (scoreCalculate != null)
                {
                    (scoreCalculate as NinjaScoresCalculate).FailShoot();
                }

            }
        }
		public void AddZombieScores(int scores)
		{
			// Does nothing when no calculator is set.
			if (scoreCalculate != null)
			{
				(scoreCalculate as NinjaScoresCalculate).SuccessShoot(scores);
			}
		}
                
        public Bonus GetBonus(BonusTypes type)
        {
            Bonus bonus = null;
            // Returns null when no bonus of that type was found by FillBonuses.
            Bonuses.TryGetValue(type, out bonus);
            return bonus;
        }
	}
}
