/*
 * Spawns and tracks the hero's shells, counts total and failed shots for accuracy, and animates
 * the hero, its trail and an optional kaomoji on each shot. Init ties the controller to a game for
 * end-of-game and background events. ReInit resets counters and readiness for a new round. Shoot
 * returns null while game time is stopped or after the game has ended. Each shell reports back
 * through OnShellPush when it finishes, which removes it from the list.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class NinjaShooterController : MonoBehaviourEx {
	public event Action<Shell, Ninja.Direction, float> OnShoot;

	public Transform shellTarget;
	/// <summary>
	/// Horizontal offset of the target point, taken from the background's spawn X and mirrored by
	/// direction.
	/// </summary>
	private float shellTargetX;
	public Kaomoji kaomoji;
	public Spine.Unity.SkeletonAnimation TrailSpine;
	private float trailHalfX;

	protected List<Shell> shells = new List<Shell>();
	public List<Shell> Shells { get { return shells; } }

	protected ulong idCounter;
	protected ShellSkiner shellSkiner;
	public ShellSkiner ShellSkiner { get { return shellSkiner; } }

	protected HeroSkiner heroSkiner;
	public HeroSkiner HeroSkiner { get { return heroSkiner; } }
	protected bool isFirstShootDone;
	public bool IsFirstShootDone { get { return isFirstShootDone; } }

	private Ninja.Game game;
	private SkinModel skinModel;
	public SkinModel Skin { get { return skinModel; } }
	private bool isReady = true;

	private float shootSoundTimer;
	private float shootSoundLastTime;

	protected Vector3 orgImagePosition;
	public int TotalShots;
	public int FailedShots;

	protected override void Awake() {
		base.Awake();

		heroSkiner = gameObject.GetComponent<HeroSkiner>();
		shellSkiner = gameObject.GetComponent<ShellSkiner>();
		// Saved so UpdateImage can reset the sprite before each new bounce tween.
		orgImagePosition = heroSkiner.skinObject.transform.localPosition;
		OnSkinChanged();
	}

	public void Init(Ninja.Game game) {
		this.game = game;
		game.OnGameEnd += OnGameEnd;
		game.OnChangeBackground += OnChangeBackground;

		PlayerController.Instance.PlayerInfo.OnSkinChanged += OnSkinChanged;

		ReInit();
	}

	private void OnChangeBackground(SkinsSettingsModel.BackgroundSkin skin) {
		shellTargetX = skin.SpawnX;
	}

	public void ReInit() {
		idCounter = 0;
		isFirstShootDone = false;
		if (kaomoji != null) {
			kaomoji.gameObject.SetActive(false);

			// The kaomoji shows only when the skin has that bonus on. Its level comes from the
			// inventory item's value and rarity.
			if (Skin.GetData().IsBonusOn(BonusTypes.Kaomoji)) {
				kaomoji.gameObject.SetActive(true);

				var model = Skin.GetData().GetBonusModel(BonusTypes.Kaomoji) as BonusInventoryItem;

				kaomoji.Lvl = BonusItemModel.GetLevel(model.Value, (model.Model as BonusItemModel).RareValue);
			}
		}

		if (PlayerController.Instance.PlayerInfo.CurrentSkinID != "dukky" && TrailSpine != null) {
			TrailSpine.Initialize(false);
			// Half the trail mesh's width, used to place the trail relative to the target offset.
			trailHalfX = TrailSpine.GetComponent<MeshFilter>().mesh.bounds.extents.x;
		}

		isReady = true;
		TotalShots = 0;
		FailedShots = 0;

		CancelInvoke("DeathKaomoji");
	}

	public void InitSkin(string skinId) {

		HeroSkiner.Init();
		HeroSkiner.PathElement = skinId;
		ShellSkiner.Init();
		ShellSkiner.PathElement = skinId;
		skinModel = CurrentGameState.Instance.GetModel<SkinModel>(SkinModel.Path + "." + skinId);
	}

	private void OnSkinChanged() {
		skinModel = PlayerController.Instance.GetCurrentSkinModel();

		if (!string.IsNullOrEmpty(Skin.GetSkinSound())) {
			InstancesManager.AudioManager.GetSound("Sounds", Skin.GetSkinSound()).Preload();
		}
	}

	public Shell Shoot(Ninja.Direction direction, float speed, bool slowMode = false) {
		if (GameTimeManager.IsStopped) {
			return null;
		}
		if (!isReady) {
			return null;
		}
		idCounter++;
		TotalShots++;

		Shell shell = shellSkiner.GetShell();
		shell.ID = idCounter;
		shell.transform.position = transform.position;
		SceneLayer.AddNewGameObject(shell.gameObject);
		shells.Add(shell);

		int sign = DirectionHelper.GetSign(direction);
		// The target is shellTarget shifted by shellTargetX, to the right for one direction and to
		// the left for the other.
		shell.Shoot(speed, Skin.ShootDamage, shellTarget.transform.position + Vector3.right * shellTargetX * sign, OnShellPush, slowMode);

		if (PlayerController.Instance.PlayerInfo.CurrentSkinID != "dukky" && TrailSpine != null) {
			TrailSpine.AnimationState.ClearTracks();

			TrailSpine.Skeleton.flipX = sign < 0;
			// The trail is flipped and moved to (shellTargetX - trailHalfX) * sign, which keeps it
			// on the side of the shot. For example, values of 300 and 100 put it 200 units out.
			TrailSpine.transform.localPosition = TrailSpine.transform.localPosition.X((shellTargetX - trailHalfX) * sign);
			TrailSpine.AnimationState.SetAnimation(0, "shot", false);
		}

		UpdateImage(direction);

		if (OnShoot != null) {
			OnShoot(shell, direction, speed);
		}

		// A random 5 to 10 second countdown is reduced by the real time between shots. When it
		// runs out, the skin sound plays (standalone only) and the kaomoji shows, and the next
		// shot draws a new countdown.
		if (shootSoundTimer < 0) {
			shootSoundTimer = Randomizer.GetRandValue(5f, 10f);
		}

		shootSoundTimer -= RealTime.time - shootSoundLastTime;
		shootSoundLastTime = RealTime.time;

		if (shootSoundTimer < 0) {
			if (game.netMode == Ninja.NetMode.Standalone) {
				InstancesManager.AudioManager.PlaySoundInGroup("Sounds", Skin.GetSkinSound());
			}

			if (kaomoji != null && kaomoji.gameObject.activeSelf) {
				kaomoji.Show(KaomojiSettingsModel.EmoType.Normal);
			}
		}

		if (!isFirstShootDone) {
			isFirstShootDone = true;
		}

		return shell;
	}

	private void UpdateImage(Ninja.Direction direction) {
		GameObject heroImage = heroSkiner.skinObject;
		heroImage.transform.localPosition = orgImagePosition;
		heroImage.transform.rotation = Quaternion.identity;
		int sign = DirectionHelper.GetSign(direction);
		// A scale of -1 or 1 mirrors the hero toward the shot. The tweens then bounce it up 20 and
		// tilt it once, ignoring time scale.
		heroImage.transform.localScale = new Vector3(sign, 1, 1);

		LeanTween.cancel(heroImage.gameObject);

		LeanTween.moveLocalY(heroImage.gameObject, 20, 0.1f).setLoopPingPong(1).setIgnoreTimeScale(true);
		LeanTween.rotateAroundLocal(heroImage.gameObject, Vector3.forward, -10 * sign, 0.1f).setLoopPingPong(1).setIgnoreTimeScale(true);
	}

	public void OnGameEnd(bool win, Ninja.DeathType deathType) {
		// Stops further shots before the remaining shells are cleared.
		isReady = false;
		DestroyAllShells();

		DeathKaomoji();
	}

	public void DestroyAllShells() {
		while (shells.Count > 0) {
			var shell = shells[0];
			// The shell is removed before Push, so the loop advances whether or not Push reports
			// back through OnShellPush.
			shells.Remove(shell);
			shell.Push();
		}
	}

	protected void OnShellPush(Shell shell) {
		// Shells that end without hitting an enemy count as failed shots, which lowers accuracy in
		// the scoring.
		if (!shell.HitEnemy) {
			FailedShots++;
		}

		shells.Remove(shell);
	}

	private void DeathKaomoji() {
		if (kaomoji != null && kaomoji.gameObject.activeSelf) {
			kaomoji.Show(KaomojiSettingsModel.EmoType.Death);
		}

		// Repeats every second until ReInit cancels it.
		Invoke("DeathKaomoji", 1f);
	}

	protected override void OnDestroy() {
		base.OnDestroy();

		shells.Clear();
		PlayerController.Instance.PlayerInfo.OnSkinChanged -= OnSkinChanged;

		if (game != null) {
			game.OnGameEnd -= OnGameEnd;
			game.OnChangeBackground -= OnChangeBackground;
		}
	}
}
