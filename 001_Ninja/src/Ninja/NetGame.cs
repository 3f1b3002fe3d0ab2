/*
 * Runs the opponent's side of a PvP match as a second Game placed beside the local standaloneGame,
 * either mirroring a networked peer or driven by a local bot. Prepare hooks
 * standaloneGame.OnStart, and when the local game starts, Game_OnStart sets this game up, splits
 * the screen and opens the opponent interface; in bot mode it also picks a bot preset. Enemies
 * killed or failed on either side move the two towers through Impulse and show arrows. When the
 * local game ends, teardown waits for standaloneGame.OnNetGameEnd before closing the interface,
 * restoring the camera and stopping the host.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Prime31;
using com.FENVETEC.MobileThird;

namespace Ninja
{
    public class NetGame : Game
    {
        public Game standaloneGame;

		public enum NetGameMode
		{
			Net,Bot
		}

		/// <summary>
		/// These fields are set at runtime by the controller and by Prepare, so they are kept out
		/// of serialization.
		/// </summary>
		[NonSerialized] public NetGameMode netGameMode;
        [NonSerialized] public bool GameInProcess;

		protected NetGameInterfaceView netGameInterface;

        public event Action<bool> OnStandaloneTowerImpulse;

        /// <summary>
        /// These are the settings of the local game's camera, whose viewport is narrowed during a
        /// match.
        /// </summary>
        protected tk2dCameraSettings standaloneCameraSettings { get { return standaloneGame.SceneLayer.mainCamera.GetComponent<tk2dCamera>().CameraSettings; } }

        protected override void Awake() {
            // netMode is set before base.Awake, so the base setup already sees Net mode.
            netMode = NetMode.Net;
            base.Awake();
        }

        void Start()
        {
            wavesController = new WavesController(this);
            heroModifiers = new HeroModifiers();
            FillBonuses();
            tower.Init();
            hero.SetActiveMode(false);
            // The object stays inactive until Prepare.
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Prepare activates the object but keeps its camera off until the local game starts. The
        /// mode is reset to Net here and may be switched to Bot afterwards by the controller.
        /// </summary>
        public void Prepare()
        {
            standaloneGame.OnStart += Game_OnStart;
            gameObject.SetActive(true);

            SceneLayer.mainCamera.gameObject.SetActive(false);

            netGameMode = NetGameMode.Net;
        }
        public void CancelPrepare()
        {
            standaloneGame.OnStart -= Game_OnStart;
            gameObject.SetActive(false);
        }

        /// <summary>
        /// This runs once per match, since it detaches itself from OnStart, and it counts the PvP
        /// battle.
        /// </summary>
        private void Game_OnStart()
        {
            PlayerController.PvpBattlesNum++;

            standaloneGame.OnStart -= Game_OnStart;
            skinSettings = CurrentGameState.Instance.GetModel<SkinsSettingsModel>("Settings.SkinsSettings");
            GameInProcess = true;
            hero.ReInit();
            gun.Init(this);
            enemyGenerator.SmallInit(this);
            wavesController = new WavesController(this);

            gameObject.SetActive(true);
			SceneLayer.mainCamera.gameObject.SetActive(true);
            // The local camera is narrowed to the left 0.88 of the screen width; it is restored to
            // full width when the game ends.
            standaloneCameraSettings.rect = new Rect(0,0,0.88f,1);
            scoreCalculate = new NinjaScoresCalculate();

			netGameInterface = InstancesManager.WindowsManager.CreateWindow<NetGameInterfaceView>(new NetGameInterfaceStarter(this), null).View;
			netGameInterface.Show();
			
			standaloneGame.OnEnemyFailed += OnStandalone_FailEnemy;
			standaloneGame.OnEnemyDied += StandaloneGame_AddEnemy;
			standaloneGame.OnGameEnd += OnStandaloneGameEnd;

            BotPresetModel botSettings = null;
			if (netGameMode == NetGameMode.Bot)
			{
				tower.OnPositionChanged += tower_OnPositionChanged;
				hero.OnEnemyArrived += hero_OnEnemyArrived;

                var botPresets = CurrentGameState.Instance.GetAllModelsInGroup<BotPresetModel>(BotPresetModel.Path);

                // The preset named by the network manager's BotName is used if one exists.
                // Otherwise a random preset is chosen from those whose range contains the player's
                // Elo: with Elo 1500, a 1400–1600 preset qualifies and a 1600–1800 one does not.
                botSettings = botPresets.Find(e => e.Name == NinjaNetworkManager.Instance.BotName);

                if (botSettings == null)
                {
                    List<int> botIndexes = new List<int>();
                    for (int i = 0; i< botPresets.Count; i++)
                    {
                        if (botPresets[i].MinElo <= PlayerController.Instance.PlayerInfo.EloScore && botPresets[i].MaxElo >= PlayerController.Instance.PlayerInfo.EloScore)
                        {
                            botIndexes.Add(i);
                        }
                    }

                    botSettings = botPresets[Randomizer.GetRandomElement(botIndexes)];
                }

                // isInited is set before CreateBotData and the bot player setup run.
                isInited = true;
                CreateBotData(botSettings);
				netBotPlayer.Init(botSettings);
				netBotPlayer.StartShoot();
				enemyGenerator.ReInit(true);
				enemyGenerator.StartRunEverybody(false);
			}
			else
			{
				// In a real network match, reachability is polled every 0.33 s after an initial
				// 0.33 s delay; polling stops in OnStandaloneGameEnd.
				InvokeRepeating("CheckInternet",0.33f,0.33f);
			}

            DevToDev.CustomEventParams devToDevParams = new DevToDev.CustomEventParams();
            // "Bot" is the 1-based index of the chosen preset in bot games and 0 in network games.
            // "WaitingTime" is the number of seconds since the network manager's StartTime.
            devToDevParams.AddParam("Bot", netGameMode == NetGameMode.Bot ? IndexFinder.FindIndex<BotPresetModel>(CurrentGameState.Instance.GetAllModelsInGroup<BotPresetModel>(BotPresetModel.Path), botSettings) + 1 : 0);
            devToDevParams.AddParam("WaitingTime", ((float)(DateTime.Now - NinjaNetworkManager.Instance.StartTime).TotalSeconds));
            DevToDev.Analytics.CustomEvent("PVP_Start", devToDevParams);
        }


        /// <summary>
        /// Init applies the peer's background, hero skin with its modifications, and shell skin,
        /// then fills the opponent widgets. It uses netGameInterface, which Game_OnStart creates,
        /// so that method must have run first.
        /// </summary>
        public void Init(NetPlayerInfo playerInfo)
        {
            List<String> modifications = new List<string>(playerInfo.UsedSkinModifications);
            tower.GetComponent<BackgroundSkiner>().PathElement = playerInfo.BackgroundPrefabName;
            ground.GetComponent<BackgroundSkiner>().PathElement = playerInfo.BackgroundPrefabName;
            var skiner = gun.GetComponent<HeroSkiner>();
            skiner.PathElement = playerInfo.SkinId;
            var modificator = skiner.skinObject.GetComponent<HeroSkinerModification>();
            modificator.SetModifications(modifications);
            gun.GetComponent<ShellSkiner>().PathElement = playerInfo.SkinId;

            netGameInterface.SetEnemySkin(playerInfo.SkinId, modifications);
            netGameInterface.UpdatePlayerInfoWidget(playerInfo);
        }

        private void CheckInternet()
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                FailFakeNetwork();
            }
        }
        /// <summary>
        /// Losing internet counts as a local loss with NetworkStop.
        /// </summary>
        void FailFakeNetwork()
        {
            standaloneGame.Fail(DeathType.NetworkStop);
        }        

		/// <summary>
		/// CreateBotData builds the bot's look from a random background and the preset's skin, and
		/// shows a made-up player entry with a random level and no skin modifications. Bonuses are
		/// all turned off, then only those listed in the preset are enabled. A listed bonus that is
		/// missing from Bonuses makes the indexer throw KeyNotFoundException.
		/// </summary>
		void CreateBotData(BotPresetModel settings)
		{
			SkinsSettingsModel skinSettings = CurrentGameState.Instance.GetModel<SkinsSettingsModel>("Settings.SkinsSettings");
			
            SkinsSettingsModel.BackgroundSkin backgroundSkin = skinSettings.GetRandomBackgroundPrefabName();
			tower.towerSkiner.Init();
			tower.towerSkiner.PathElement = backgroundSkin.PrefabName;
			BackgroundSkiner skiner = ground.gameObject.GetComponent<BackgroundSkiner>();
			skiner.Init();
			skiner.PathElement = backgroundSkin.PrefabName;
			
			string skinName = settings.CurrentSkinID;
			gun.InitSkin(skinName);
			tower.InitForSkin (skinName);
		
            List<string> skinPrefabModificationPaths = null;
			netGameInterface.SetEnemySkin(skinName, skinPrefabModificationPaths);

            NetPlayerInfo playerInfo = new NetPlayerInfo()
			{
				NickName = settings.Name,
				Level = Randomizer.GetRandValue(1, 15),
				AvatarSpriteName = "menu_button_icon_get_char"
			};
			netGameInterface.UpdatePlayerInfoWidget(playerInfo);
			
			RaiseOnChangeBackground();
			
			hero.InitShellSpeed();
			hero.SetSkin(skinName);
			
			foreach (var bonus in Bonuses.Values)
			{
                bonus.IsActive = false;
			}

			for (int i = 0; i < settings.Bonuses.Count; i++)
			{
                Bonuses[settings.Bonuses[i]].IsActive = true;
			}
			
			InitBonuses(true);
		}

        /// <summary>
        /// enemyWin is the peer's own result; when the peer lost, Fail gives the local player the
        /// win.
        /// </summary>
        public void EndNetGame(bool enemyWin, DeathType deathType)
        {
            if (!enemyWin){
                Fail(deathType);
            }
        }

        /// <summary>
        /// First phase of teardown: the event hooks, internet polling and bot shooting are stopped,
        /// and a local loss also resets the tower and clears enemies. The rest waits for
        /// OnNetGameEnd.
        /// </summary>
        private void OnStandaloneGameEnd(bool win, DeathType deathType)
        {
            standaloneGame.OnGameEnd -= OnStandaloneGameEnd;

            if (netGameMode == NetGameMode.Bot)
			{
				tower.OnPositionChanged -= tower_OnPositionChanged;
				hero.OnEnemyArrived -= hero_OnEnemyArrived;
			}
			
			standaloneGame.OnEnemyFailed -= OnStandalone_FailEnemy;
			standaloneGame.OnEnemyDied -= StandaloneGame_AddEnemy;

            CancelInvoke("CheckInternet");
            enemyGenerator.StartGenerate();
			netGameInterface.SetInfoActive(false);
            netBotPlayer.StopShoot();
			if (!win)
			{
				tower.ReInit();
                enemyGenerator.DestroyAllEnemiesAndStopGenerate();
			}
			standaloneGame.OnNetGameEnd += StandaloneGame_OnShowGameEndWindow;
        }

        /// <summary>
        /// Final phase of teardown: it detaches itself, stops the host if there is one, restores
        /// the full-width camera and hides this game.
        /// </summary>
        void StandaloneGame_OnShowGameEndWindow()
        {
			standaloneGame.OnNetGameEnd -= StandaloneGame_OnShowGameEndWindow;

            if (NinjaNetworkManager.Singleton != null)
            {
                NinjaNetworkManager.Singleton.StopHostClbk();
            }
         
            GameInProcess = false;
            standaloneCameraSettings.rect = new Rect(0,0,1,1);
            gameObject.SetActive(false);

			netGameInterface.Close();
			tower.ReInit();
			enemyGenerator.DestroyAllEnemiesAndStopGenerate();
		}

        /// <summary>
        /// The opponent failing means the local player wins, so this does not run the base Fail.
        /// </summary>
        public override void Fail(DeathType deathType)
        {
            standaloneGame.NetWin();
            tower.FailFall(30);
        }

        /// <summary>
        /// StandaloneTowerImpulse moves the local tower and raises OnStandaloneTowerImpulse, which
        /// the controller forwards to the peer as a TowerImpulse message.
        /// </summary>
        public void StandaloneTowerImpulse(bool up)
        {
            standaloneGame.tower.Impulse(up);

            if (OnStandaloneTowerImpulse != null)
            {
                OnStandaloneTowerImpulse(up);
            }
        }

        /// <summary>
        /// An enemy getting through on the opponent's side gives this tower Impulse(false) and the
        /// local tower Impulse(true).
        /// </summary>
        public override void FailEnemy(Enemy enemy)
        {
            base.FailEnemy(enemy);
            tower.Impulse(false);
            StandaloneTowerImpulse(true);

            netGameInterface.ShowArrow(true, true);
        }

        /// <summary>
        /// When a local enemy fails, the local tower gets Impulse(false). Only in bot mode is the
        /// opponent tower moved here; in a network game, the peer's messages move it.
        /// </summary>
        private void OnStandalone_FailEnemy(Enemy enemy)
        {
            if (netGameMode == NetGameMode.Bot)
            {
                tower.Impulse(true);
            }
            standaloneGame.tower.Impulse(false);
            netGameInterface.ShowArrow(false, true);
        }
        /// <summary>
        /// An enemy the opponent kills gives the local tower Impulse(false), and that impulse is
        /// forwarded to the peer.
        /// </summary>
        public override void AddEnemy(Enemy enemy, int scores = 1)
		{
            base.AddEnemy(enemy, scores);
            StandaloneTowerImpulse(false);
            netGameInterface.ShowArrow(true, false);
        }
        /// <summary>
        /// A local kill moves the bot's tower directly, since no peer messages exist in bot mode.
        /// </summary>
        private void StandaloneGame_AddEnemy(Enemy enemy)
        {
            if (netGameMode == NetGameMode.Bot)
            {
                tower.Impulse(false);
            }
            netGameInterface.ShowArrow(false, false);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (standaloneGame != null)
            {
                // This removes the OnStart hook in case Prepare ran but the local game never
                // started.
                standaloneGame.OnStart -= Game_OnStart;
            }
        }
    } 
}
