/*
 * Shared boss behaviour. Init resets the shot counter, counts gun shots in classic games and
 * subscribes to the generator's new-enemy event. It also runs that handler over enemies already
 * listed, so InitRegularEnemy reaches every RegularEnemy. Push-out, freeze and eating the hero
 * drive or stop LeanTween movement on the boss object. Kill pays score and gold, sends an
 * analytics event in classic games and calls BlowUp. OnPush removes the subscriptions added in
 * Init.
 */
using System;
using Ninja;
using UnityEngine;

public abstract class BossEnemy : Enemy {
    /// <summary>
    /// Not serialized, so its value is set only by code at runtime.
    /// </summary>
    [NonSerialized] public int Index;
    /// <summary>
    /// Gun shots counted since Init in classic games; sent as "Shots" with the kill analytics
    /// event.
    /// </summary>
    int shots;
    protected override bool EatHero(NinjaHero hero) {
        if (!base.EatHero(hero)) {
            return false;
        }

        // After reparenting, the local tween to (0,0,-10) moves the boss onto the hero's origin.
        // Cancelling first stops any running tween from fighting it.
        transform.parent = hero.transform;

        LeanTween.cancel(gameObject);
        float time = 0.3f;
        LeanTween.moveLocal(gameObject, new Vector3(0f, 0f, -10), time);
        return true;
    }

    public override void Init() {
        base.Init();
        shots = 0;
        Ninja.Game gc = SceneLayerHelper.GameController(SceneLayer);
        if (gc.IsClassicGame) {
            gc.gun.OnShoot += OnShoot;
        }
        gc.enemyGenerator.OnRunNewEnemy += EnemyGenerator_OnRunNewEnemy;
        var enemies = gc.enemyGenerator.Enemies;
        // Applies the same handling to enemies already in the generator's list, in addition to
        // those reported later by the event.
        for (int i = 0; i < enemies.Count; ++i) {
            EnemyGenerator_OnRunNewEnemy(enemies[i]);    
        }
    }

    private void OnShoot(Shell shell, Ninja.Direction direction, float speed) {
        shots++;
    }

    private void EnemyGenerator_OnRunNewEnemy(Enemy newEnemy) {
        RegularEnemy enemy = newEnemy as RegularEnemy;
        if (enemy == null) {
            return;
        }

        InitRegularEnemy(enemy);
    }

    protected virtual void InitRegularEnemy(RegularEnemy enemy) {
        // Base rule strips the Shield from each regular enemy; overrides keep it only by calling
        // base, as BomberBoss does.
        enemy.DropEnemyComponent(EnemyComponents.Shield, true);
    }

    public override void PushOut(Weapon shell) {
        // Guard so that repeated hits during a push-out do not restart the slide.
        if (State == EnemyState.PushingOut) {
            return;
        }

        State = EnemyState.PushingOut;
        float time = PlayerController.Instance.EnemySettings.EnemyPushOutTime;
        LeanTween.cancel(gameObject);
        // The shield-point check runs now, not when the tween ends. If the boss is over the point
        // it resumes Run after sliding, otherwise Push is called.
        Action onCompleteAction = Run;
        if (!IsTransformOverTowerShieldPoint) {
            onCompleteAction = Push;
        }

        // Slides down by EnemyPushOutDistance; for example y=200 with a distance of 50 tweens to
        // 150.
        LeanTween.moveLocalY(gameObject, transform.localPosition.y - PlayerController.Instance.EnemySettings.EnemyPushOutDistance, time)
                 .setEase(LeanTweenType.easeInOutQuad)
                 .setOnComplete(onCompleteAction);
        base.PushOut(shell);
    }

    protected override float CalculateStartSpeed() {
        return SceneLayerHelper.GameController(SceneLayer).WavesController.GetCurWaveInfo<WavesSettingsModel.WaveNinjaInfo>().BossSettings.BossMoveSpeed;
    }

    public override void Kill(Weapon weapon) {
        base.Kill(weapon);

        WavesSettingsModel.WaveNinjaInfo curWaveInfo = SceneLayerHelper.GameController(SceneLayer).WavesController.GetCurWaveInfo<WavesSettingsModel.WaveNinjaInfo>();
        SceneLayerHelper.GameController(SceneLayer).AddEnemy(this, curWaveInfo.BossSettings.Scores);

        // The first kill of each boss type pays FirstGoldPrize and records the type in
        // PrizedBosses; later kills of that type pay GoldPrize.
        int gold = 0;
        if (PlayerController.Instance.PlayerInfo.PrizedBosses.Contains(EnemyType)) {
            gold = curWaveInfo.BossSettings.GoldPrize;
        } else {
            gold = curWaveInfo.BossSettings.FirstGoldPrize;
            PlayerController.Instance.PlayerInfo.PrizedBosses.Add(EnemyType);
        }

        PlayerController.Instance.PlayerInfo.Gold += gold;
        Ninja.Game gc = SceneLayerHelper.GameController(SceneLayer);
        if (gc.IsClassicGame) {
            // Boss height as a percentage of the span from spawn point to hero, clamped to 0..100.
            // Example: spawn y=0, hero y=-500 and boss y=-250 give (-250/-500)*100 = 50.
            float heroHeight = gc.hero.transform.position.y - gc.enemyGenerator.spawnPoint.transform.position.y;
            int heroShootPosPercent = Mathf.Clamp((int)((transform.position.y - gc.enemyGenerator.spawnPoint.transform.position.y) / heroHeight * 100), 0, 100);
            // Also removed in OnPush; removing a handler that is no longer subscribed is a no-op
            // for C# events.
            gc.gun.OnShoot -= OnShoot;
            DevToDev.CustomEventParams parameters = new DevToDev.CustomEventParams();
            parameters.AddParam("Name", name);
            parameters.AddParam("Position", heroShootPosPercent);
            parameters.AddParam("Shots", shots);
            DevToDev.Analytics.CustomEvent("Killed",parameters);
        }

        if (!gc.NetScene) {
            InstancesManager.AudioManager.PlaySoundInGroup("Sounds", "coin_1");
        }

        // Kill always ends with BlowUp(null), so BlowUp overrides receive a null shell on this
        // path.
        BlowUp(null);
    }

    public override void Freeze() {
        base.Freeze();
        LeanTween.cancel(gameObject);
    }

    public override void OnPush() {
        // With no SceneLayer the game controller can't be looked up, so unsubscribing is skipped.
        if (SceneLayer != null) {
            Ninja.Game gc = SceneLayerHelper.GameController(SceneLayer);
            if (gc.IsClassicGame) {
                gc.gun.OnShoot -= OnShoot;
            }
            gc.enemyGenerator.OnRunNewEnemy -= EnemyGenerator_OnRunNewEnemy;  
        }
        

        base.OnPush();
    }
}
