/*
 * Turns left and right taps into shots through the attached shooter, limited by the skin's shots
 * per second and mirrored while drunk. Init must run first: it finds the shooter, loads the base
 * shell speed and subscribes to taps and skin changes. SetActiveMode and OnDestroy undo those
 * subscriptions. EnemyArrived lets an active, ready shield absorb a hit before the arrival event
 * fires. Drunk turns on inversion and a wobbling effect for three seconds.
 */
using UnityEngine;
using System;

public class NinjaHero : MonoBehaviourEx {	
	public event Action OnEnemyArrived;
	public event Action OnBecameDrunk;
	public event Action OnEndDrunk;

	public tk2dBaseSprite drunkEffect;
	public GameObject BlackspotDeathEffect;
	public tk2dClippedSprite reloadProgress;

	protected NinjaShooterController gun;
	protected float shellSpeed;

	private SkinModel skinModel;

	private Ninja.Game gameController;
	/// <summary>
	/// The base speed from settings is scaled by the skin's and the game's multipliers. For
	/// example, 10 * 1.2 * 1.5 gives 18.
	/// </summary>
	public float ShellSpeed { get { return shellSpeed * Skin.ShootSpeedCoef * GameController.HeroModifiers.ShellSpeedCoeff; } }
	/// <summary>
	/// A skin with zero shots per second has no rate limit and no reload bar.
	/// </summary>
	protected bool useShootTimer { get { return Skin.ShootsPerSecond > 0; } }
	private float lastShootTime;

	private bool inverted;

	public SkinModel Skin { get { return skinModel; } }
	public Ninja.Game GameController {
		get {
			// Looked up from the scene layer on first use and then cached.
			if (gameController == null) {
				gameController = gameObject.SceneLayer().GameController();
			}
			
			return gameController;
		}
	}

	public bool Inverted { get { return inverted; } }

	public void Init() {
		lastShootTime = 0;
		gun = GetComponent<NinjaShooterController>();
		PlayerController.Instance.PlayerInfo.OnSkinChanged += OnSkinChanged;
		InitShellSpeed();

		GameInterfaceView.OnLeftTap += ShootLeft;
		GameInterfaceView.OnRightTap += ShootRight;

		OnSkinChanged();
	}

	public void InitShellSpeed() {
		NinjaSettingsModel ninjaSettings = CurrentGameState.Instance.GetModel<NinjaSettingsModel>(NinjaSettingsModel.Path);

		shellSpeed = ninjaSettings.ShellSpeed;
	}

	public void SetSkin(string skinID) {
		skinModel = CurrentGameState.Instance.GetModel<SkinModel>(SkinModel.Path + "." + skinID);
	}

	private void OnSkinChanged() {
		skinModel = PlayerController.Instance.GetCurrentSkinModel();		
		InitReload();
	}

	public void InitReload() {
		if (reloadProgress != null) {
			reloadProgress.gameObject.SetActive(useShootTimer);
			reloadProgress.clipTopRight = Vector2.one;
		}
	}

	public void ReInit() {
		LeanTween.cancel(drunkEffect.gameObject);
		drunkEffect.gameObject.SetActive(false);
		inverted = false;
		BlackspotDeathEffect.SetActive(false);
	}

	public void SetActiveMode(bool active) {
		// Unsubscribing first keeps repeated calls from adding the handlers twice.
		GameInterfaceView.OnLeftTap -= ShootLeft;
		GameInterfaceView.OnRightTap -= ShootRight;

		if (active) {
			GameInterfaceView.OnLeftTap += ShootLeft;
			GameInterfaceView.OnRightTap += ShootRight;
		}
	}

	public void ShootLeft() {
		Shoot(Ninja.Direction.Left);
	}

	public void ShootRight() {
		Shoot(Ninja.Direction.Right);
	}

	private void Shoot(Ninja.Direction dir) {
		if (useShootTimer) {
			// lastShootTime starts at 0, so the first shot is never limited.
			if (lastShootTime > 0) {
				// Unscaled time ignores pauses and slow motion, and the coefficient speeds up
				// reloading. At 2 shots per second and a coefficient of 2, 0.25 real seconds
				// suffice instead of 0.5.
				var elapsed = (Time.unscaledTime - lastShootTime) * GameController.HeroModifiers.SkinSpeedCoeff;

				if (elapsed < 1 / Skin.ShootsPerSecond) {
					return;
				}
			}

			lastShootTime = Time.unscaledTime;

			if (reloadProgress != null) {
				var shootAnimateTimer = new Timer("ShootAnimateTimer", 1 / Skin.ShootsPerSecond) { DontSave = true, TickInterval = 33 };
				shootAnimateTimer.OnTick += ShootAnimateTimer_OnTick;
				shootAnimateTimer.OnTimerFinished += ShootAnimateTimer_OnTimerFinished;
				shootAnimateTimer.Start();

				// Runs one tick at once so the bar is drawn before the timer's first tick.
				ShootAnimateTimer_OnTick(shootAnimateTimer);
			}
		}

		// Direction is swapped after the rate check, so drunkenness changes only where the shot
		// goes.
		if (inverted) {
			dir = dir == Ninja.Direction.Right ? Ninja.Direction.Left : Ninja.Direction.Right;
		}

		gun.Shoot(dir, ShellSpeed);
	}

	private void ShootAnimateTimer_OnTimerFinished(Timer shootAnimateTimer) {
		reloadProgress.clipTopRight = Vector2.one;
	}

	private void ShootAnimateTimer_OnTick(Timer shootAnimateTimer) {
		// Bar height follows the timer's inverse progress, so the bar shrinks as the reload runs
		// out.
		reloadProgress.ClipRect = new Rect(0, 0, 1, shootAnimateTimer.InvProgress);
	}

	public bool EnemyArrived() {
		Bonus shieldBonus = GameController.GetBonus(BonusTypes.Shield);

		// A usable shield is spent instead of the hit, and false tells the caller the hero was not
		// reached.
		if (shieldBonus != null && shieldBonus.IsActive && shieldBonus.IsReady) {
			shieldBonus.Execute();

			return false;
		}

		if (OnEnemyArrived != null) {
			OnEnemyArrived();
		}

		return true;
	}

	public void Drunk() {
		string timerName = "DrunkTimer";
		float drunkTime = 3;

		Timer drunkTimer = BaseGameController.Instance.GetTimer(timerName);

		// A repeat call while drunk only restarts the three-second countdown. The visual effect is
		// set up only when no timer exists.
		if (drunkTimer != null) {
			drunkTimer.Stop();
		} else {
			LeanTween.cancel(drunkEffect.gameObject);
			Tweeners.TweenSpriteAlpha(drunkEffect, 1, 0.1f);
			drunkEffect.gameObject.SetActive(true);
			// The sprite starts tilted 15 degrees and ping-pongs by -30, so it rocks between 15
			// and -15.
			drunkEffect.transform.eulerAngles = new Vector3(0, 0, 15);
			LeanTween.rotateAroundLocal(drunkEffect.gameObject, Vector3.forward, -30, 0.33f).setLoopPingPong().setIgnoreTimeScale(true);
		}

		if (OnBecameDrunk != null) {
			OnBecameDrunk();
		}

		inverted = true;

		drunkTimer = new Timer(timerName, drunkTime) { DontSave = true };
		drunkTimer.OnTimerFinished += DrunkTimer_OnTimerFinished;
		drunkTimer.Start();
	}

	public void DeathFromBlackspot() {
		BlackspotDeathEffect.SetActive(true);
	}

	private void DrunkTimer_OnTimerFinished(Timer timer) {
		inverted = false;
		Tweeners.TweenSpriteAlpha(drunkEffect, 0, 0.1f).setOnComplete(() => { drunkEffect.gameObject.SetActive(false); });

		if (OnEndDrunk != null) {
			OnEndDrunk();
		}
	}

	protected override void OnDestroy() {
		base.OnDestroy();

		PlayerController.Instance.PlayerInfo.OnSkinChanged -= OnSkinChanged;
		GameInterfaceView.OnLeftTap -= ShootLeft;
		GameInterfaceView.OnRightTap -= ShootRight;
	}
}
