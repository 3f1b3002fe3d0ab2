/*
 * An automated player that fires the hero's gun on a timer and logs per-wave and total statistics.
 * StartShoot caches gun, tower and speed data, subscribes to wave and game-end events and starts a
 * loop: InvokeNextUpdate schedules ShootUpdate, which fires at most once and schedules the next
 * InvokeNextUpdate. Each shell is tracked in shoots against its target, or null, which lets the
 * bot avoid overkilling enemies. StartAbsoluteBot only gathers statistics and never shoots.
 * BotPresetModel values set accuracy, timing slack, random "madness" bursts and skill range.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Ninja;

public class BotPlayer : MonoBehaviourEx {
    public NinjaShooterController gun;
    protected bool isShooting;
    protected float shellSpeed;
    protected float shootsPerSecond;
    protected float lastShootTime;
    protected BotPresetModel settings;
    Transform[] jumpPointsB;
    Transform[] jumpPointsC;
    Tower tower;
    float shootDamage;
    /// <summary>
    /// Maps each shell to the enemy it was aimed at. Null means untargeted: a madness or missed
    /// shot, or a shell that has reached the target's y. UpdateBullets drops shells that are
    /// destroyed or inactive.
    /// </summary>
    Dictionary<Shell, Enemy> shoots;
    private Ninja.Game gc;
    bool waitForEndOfSpam;
    protected float lastSkillTime;
    int startMoney;
    int curMoney;
    int startGoldEnemies;
    int curGoldEnemies;
    /// <summary>
    /// Wall-clock baselines; curTime moves forward by each wave's elapsed time so per-wave times
    /// don't overlap.
    /// </summary>
    private DateTime startTime;
    private DateTime curTime;
    /// <summary>
    /// Outside madness, the next roll waits until madnessdelay seconds after this value. During
    /// madness it holds the time the burst ends.
    /// </summary>
    private DateTime lastMadnessTime;
    private bool isMadness;

    protected string statistics = string.Empty;

    /// <summary>
    /// Fetched from the game controller on each access, so it follows wave changes.
    /// </summary>
    protected WavesSettingsModel.WaveNinjaInfo CurWaveInfo {
        get { return SceneLayerHelper.GameController(SceneLayer).WavesController.GetCurWaveInfo<WavesSettingsModel.WaveNinjaInfo>(); }
    }

    public void Init(BotPresetModel settings) {
        this.settings = settings;
        // With -1 the first delay computation comes out negative and clamps to 1/30 s. Example: 2
        // shots per second at unscaledTime 10 gives 0.5 - 11 = -10.5.
        lastShootTime = -1f;

        lastSkillTime = -1f;
        lastMadnessTime = DateTime.Now;
        isMadness = false;
        shoots = new Dictionary<Shell, Enemy>();
    }

    public void StartShoot() {
        if (isShooting) {
            return;
        }

        isShooting = true;
        // Shell speed, fire rate and damage are read once per StartShoot; later changes to the
        // hero are not seen.
        shellSpeed = gun.GetComponent<NinjaHero>().ShellSpeed;
        shootsPerSecond = gun.GetComponent<NinjaHero>().Skin.ShootsPerSecond;
        tower = SceneLayerHelper.GameController(SceneLayer).tower;
        jumpPointsB = tower.jumpPointsB;
        jumpPointsC = tower.jumpPointsC;
        shootDamage = gun.Skin.ShootDamage;
        gc = SceneLayerHelper.GameController(SceneLayer);
        gc.OnGameEnd += OnGameEnd;
        gc.OnNewWave += OnNewWave;
        waitForEndOfSpam = false;
        // The first decision step runs one second after starting.
        Invoke("InvokeNextUpdate", 1f);
        statistics = string.Empty;
        startTime = DateTime.Now;
        curTime = startTime;
        startMoney = PlayerController.Instance.PlayerInfo.Gold;
        curMoney = startMoney;
        Debug.Log("StartTime " + DateTime.Now);
        startGoldEnemies = 0;
        curGoldEnemies = 0;
    }

    public void StartAbsoluteBot() {
        statistics = string.Empty;
        gc = SceneLayerHelper.GameController(SceneLayer);
        startTime = DateTime.Now;
        curTime = startTime;
        startMoney = PlayerController.Instance.PlayerInfo.Gold;
        curMoney = startMoney;
        Debug.Log("StartTime " + DateTime.Now);
        startGoldEnemies = 0;
        curGoldEnemies = 0;
        gc.OnNewWave += OnNewWave;
        gc.OnGameEnd += OnGameEndAbsolute;
    }

    private void OnGameEndAbsolute(bool win, DeathType deathType) {
        gc.OnGameEnd -= OnGameEndAbsolute;
        gc.OnNewWave -= OnNewWave;
        // Totals since StartAbsoluteBot; FinalLevel is CurrentWave-1.
        int goldCollected = PlayerController.Instance.PlayerInfo.Gold - startMoney;
        TimeSpan elapsed = DateTime.Now - startTime;
        int generatedGold = gc.enemyGenerator.EnemyGeneratorStatistics.GoldEnemies();
        // Time prints TimeSpan's Minutes and Seconds components, which leave out whole hours.
        statistics += string.Format("Total: FinalLevel {5} GeneratedGold: {0} GoldCollected: {1} Score: {2} Time: {3}:{4}\n", generatedGold, goldCollected, gc.ScoreCalculate.Score, elapsed.Minutes, elapsed.Seconds, gc.WavesController.CurrentWave -1);
        
        Debug.Log(statistics);
    }

    private void OnNewWave() {
        // Per-wave values are differences from the baselines, which then move forward. Example:
        // curMoney 100 and current gold 160 log 60, and curMoney becomes 160.
        int goldCollected = PlayerController.Instance.PlayerInfo.Gold - curMoney;
        TimeSpan elapsed = DateTime.Now - curTime;
        int generatedGold = gc.enemyGenerator.EnemyGeneratorStatistics.GoldEnemies() - curGoldEnemies;
        statistics += string.Format("Level: {0} GeneratedGold: {1} GoldCollected: {2} Score: {3} Time: {4}:{5}\n", gc.WavesController.CurrentWave-1, generatedGold, goldCollected, gc.ScoreCalculate.Score, elapsed.Minutes, elapsed.Seconds);
        curMoney += goldCollected;
        curGoldEnemies += generatedGold;
        curTime += elapsed;
    }

    private void OnGameEnd(bool win, DeathType deathType) {
        // When continuing is impossible, log the totals and stop. Otherwise wait 1.5 s for the
        // continue window and try Restart.
        if (!gc.IsPossibleContinueAfterFail) {
            gc.OnGameEnd -= OnGameEnd;
            gc.OnNewWave -= OnNewWave;
            int goldCollected = PlayerController.Instance.PlayerInfo.Gold - startMoney;
            TimeSpan elapsed = DateTime.Now - startTime;
            int generatedGold = gc.enemyGenerator.EnemyGeneratorStatistics.GoldEnemies();
            statistics += string.Format("Total: FinalLevel {5} GeneratedGold: {0} GoldCollected: {1} Score: {2} Time: {3}:{4}\n", generatedGold, goldCollected, gc.ScoreCalculate.Score, elapsed.Minutes, elapsed.Seconds, gc.WavesController.CurrentWave -1);
            Debug.Log(statistics);
            StopShoot();
            return;
        }
        LeanTween.delayedCall(1.5f, Restart);
    }

    private void Restart() {
        var windows = InstancesManager.WindowsManager.GetAllWindows();
        // Checks only the topmost window. A ContinuePlayView is answered with a gold continue and
        // the subscriptions stay for the next game end; any other window ends the bot.
        if (windows[windows.Count - 1] as ContinuePlayView != null) {
            (windows[windows.Count - 1] as ContinuePlayView).OnContinueGoldClick();
            statistics += "Continue click\n";
            Debug.Log("Continue click");
        } else {
            gc.OnGameEnd -= OnGameEnd;
            gc.OnNewWave -= OnNewWave;
            StopShoot();
        }
    }

    public void StopShoot() {
        // Only ShootUpdate is cancelled; a pending InvokeNextUpdate still schedules ShootUpdate,
        // which returns on isShooting being false and does not reschedule, ending the loop.
        CancelInvoke("ShootUpdate");
        isShooting = false;
    }

    void ShootUpdate() {
        if (!isShooting) {
            return;
        }

        ShootUpdateImpl();
        InvokeNextUpdate();
    }

    void InvokeNextUpdate() {
        float moveSpeed = CurWaveInfo.MoveSpeed;
        // Time left until the next allowed shot, stretched by shootingTiming and at least 1/30 s.
        // Example: 4 shots per second, the last shot 0.1 s ago and shootingTiming 0.2 give
        // (0.25-0.1)*1.2 = 0.18 s.
        float deltaTime = Mathf.Max(1f / 30f, (1f / shootsPerSecond - (Time.unscaledTime - lastShootTime)) * (1 + settings.shootingTiming));
        bool hasUntargetedShell = UpdateBullets();
        // While waitForEndOfSpam is set, the loop keeps rescheduling itself without shooting until
        // no untargeted shell remains.
        if (hasUntargetedShell && waitForEndOfSpam) {
            Invoke("InvokeNextUpdate", deltaTime);
            return;
        }

        if (!hasUntargetedShell && waitForEndOfSpam) {
            waitForEndOfSpam = false;
        }

        Invoke("ShootUpdate", deltaTime);
    }

    bool UpdateBullets() {
        // Iterates over a copy of the keys because entries are removed and overwritten inside the
        // loop, which would invalidate an enumerator over the dictionary.
        List<Shell> keys = shoots.Keys.ToList();
        for (int i = 0; i < keys.Count; ++i) {
            // Unity's overloaded == reports destroyed objects as null.
            if (keys[i].gameObject == null || !keys[i].gameObject.activeInHierarchy) {
                shoots.Remove(keys[i]);
                continue;
            }

            Enemy enemy = shoots[keys[i]];
            if (enemy != null) {
                // Once the shell's world y is at or below the enemy's, the pair is released to
                // null, so that shell no longer counts against the enemy's HP.
                if (keys[i].transform.position.y <= enemy.transform.position.y) {
                    shoots[keys[i]] = null;
                }
            }
        }

        // True if any tracked shell is untargeted.
        return shoots.ContainsValue(null);
    }

    void ShootUpdateImpl() {
        // Each roll, hit or not, moves lastMadnessTime to madnessTime seconds ahead. The next roll
        // therefore waits madnessTime + madnessdelay; with 3 and 5 that is at most one roll every
        // 8 s.
        if (!isMadness && lastMadnessTime < DateTime.Now && (lastMadnessTime + TimeSpan.FromSeconds(settings.madnessdelay) <= DateTime.Now)) {
            isMadness = Randomizer.GetRandValue(0f, 1f) <= settings.madnessProbability;
            lastMadnessTime = DateTime.Now + TimeSpan.FromSeconds(settings.madnessTime);
        }

        if (isMadness && lastMadnessTime < DateTime.Now) {
            isMadness = false;
        }

        if (isMadness) {
            // Madness shots use a random direction with no aiming and are tracked as untargeted.
            Shell shell1 = gun.Shoot((Ninja.Direction)Randomizer.GetRandValue(0, 2), shellSpeed, false);
            if (shell1 != null) {
                shoots.Add(shell1, null);
            }

            lastShootTime = Time.unscaledTime;
            return;
        }

        // The target line is the tower middle point. On boss waves it is instead 140 below the
        // highest boss, and GetDeflectionY then moves it back by the enemy's travel during the
        // shell's flight.
        float towerBottomPos = SceneLayerHelper.GameController(SceneLayer).tower.middlePoint.transform.localPosition.y;
        if (CurWaveInfo.IsBossLevel()) {
            towerBottomPos = CalcBossZone();
        }

        float enemySpeed = CurWaveInfo.MoveSpeed;
        float predictY = GetDeflectionY(towerBottomPos, enemySpeed, shellSpeed);

        // With probability 1-accuracy the line drops by 50, which lets lower enemies qualify.
        // ShootToLowZone rolls accuracy again for direction.
        if (Randomizer.GetRandValue(0f, 1f) < settings.accuracy) {
            ShootToLowZone(predictY, shellSpeed);
        } else {
            ShootToLowZone(predictY - 50, shellSpeed);
        }
    }

    void ShootFrog() {
    }

    private float CalcBossZone() {
        float enemySpeed = CurWaveInfo.MoveSpeed;
        float towerBottomPos = SceneLayerHelper.GameController(SceneLayer).tower.middlePoint.transform.localPosition.y;
        var enemies = gc.enemyGenerator.Enemies;
        // List.Sort reorders the generator's shared Enemies list in place, by descending local y;
        // the comparator never returns 0.
        enemies.Sort(delegate(Enemy enemy, Enemy enemy1) { return enemy.transform.localPosition.y > enemy1.transform.localPosition.y ? -1 : 1; });
        for (int i = 0; i < enemies.Count; ++i) {
            if (enemies[i] is BossEnemy) {
                // The boss position is converted into the bot's parent space, the same space as
                // transform.localPosition used in GetDeflectionY.
                towerBottomPos = transform.parent.InverseTransformPoint(enemies[i].transform.position).y -140;
                break;
            }
        }

        return towerBottomPos;
    }

    /// <summary>
    /// Walks enemies in descending local y. It skips BomberBoss, gives up if a FrogBoss is hiding
    /// its tongue, stops at the first BlackSpot enemy and skips enemies already covered by tracked
    /// shells. It fires at the first remaining enemy above minY, so at most one shell per call.
    /// </summary>
    void ShootToLowZone(float minY, float shellSpeed) {
        List<Enemy> enemies = gc.enemyGenerator.Enemies;
        enemies.Sort(delegate(Enemy enemy, Enemy enemy1) { return enemy.transform.localPosition.y > enemy1.transform.localPosition.y ? -1 : 1; });
        for (int i = 0; i < enemies.Count; ++i) {
            if (enemies[i] is BomberBoss) {
                continue;
            }

            if (enemies[i] is FrogBoss && (enemies[i] as FrogBoss).hidingTong) {
                return;
            }

            if (enemies[i] is RegularEnemy && (enemies[i] as RegularEnemy).HasEnemyComponent(EnemyComponents.BlackSpot)) {
                break;
            }

            Vector2 posRel = transform.parent.InverseTransformPoint(enemies[i].transform.position);
            float hp = enemies[i].HP;
            // For an enemy carrying a bomb, the bomb's HP decides whether it is already covered.
            if (enemies[i] is RegularEnemy && (enemies[i] as RegularEnemy).HasEnemyComponent(EnemyComponents.Bomb)) {
                hp = ((enemies[i] as RegularEnemy).GetEnemyComponent(EnemyComponents.Bomb) as EnemyBomb).HP;
            }

            // Example: two shells aimed at an enemy with hp 2 and shootDamage 1 give 2 >= 2, so it
            // is skipped.
            int targeted = shoots.Count(pair => pair.Value == enemies[i]);
            if (targeted * shootDamage >= hp) {
                continue;
            }

            if (posRel.y > minY) {
                Ninja.Direction dir = (posRel.x > 0 ? Ninja.Direction.Right : Ninja.Direction.Left);
                // A jumping enemy is aimed by the side it left: LocalXBeforeJump < 0 gives Right.
                // This assumes a RegularEnemy with a Jump component.
                if (enemies[i].State == EnemyState.Jumping) {
                    dir = ((enemies[i] as RegularEnemy).GetEnemyComponent(EnemyComponents.Jump) as Jump).LocalXBeforeJump < 0
                        ? Ninja.Direction.Right
                        : Ninja.Direction.Left;
                }

                if (enemies[i] is RegularEnemy && (enemies[i] as RegularEnemy).jumpType != Jump.JumpTypes.Static) {
                    // Predicts whether a moving-jump enemy crosses a jump point before the shell
                    // arrives. Example: bot y 500, enemy y 200 and speeds 400+80+20 give a
                    // flightTime of 0.6 and an endY of 248. With radius 20 and a point at 230, 220
                    // < 230 and 268 >= 230, so it collides.
                    float flightTime = (transform.localPosition.y - posRel.y) / (shellSpeed + CurWaveInfo.MoveSpeed + CurWaveInfo.TowerFallSpeed);
                    float endY = posRel.y + CurWaveInfo.MoveSpeed * flightTime;
                    bool isJumpCollide = false;
                    Transform[] jumpPoints;
                    if ((enemies[i] as RegularEnemy).jumpType == Jump.JumpTypes.JumpB) {
                        jumpPoints = jumpPointsB;
                    } else {
                        jumpPoints = jumpPointsC;
                    }

                    for (int jumpI = 0; jumpI < jumpPoints.Length; ++jumpI) {
                        if (posRel.y + enemies[i].GetComponent<CircleCollider2D>().radius < jumpPoints[jumpI].localPosition.y) {
                            if (endY + enemies[i].GetComponent<CircleCollider2D>().radius >= jumpPoints[jumpI].localPosition.y) {
                                isJumpCollide = true;
                                break;
                            }
                        }
                    }

                    if (isJumpCollide) {
                        bool isAnyBlackSpot = false;
                        bool isNextEnemyAtSameDir = true;
                        // Scans the enemies after i: a BlackSpot enemy ends the scan and blocks
                        // the shot, while a same-side enemy found first allows it. Enemies on the
                        // other side are passed over.
                        for (int j = i + 1; j < enemies.Count; ++j) {
                            Vector2 posRelj = transform.parent.InverseTransformPoint(enemies[j].transform.position);
                            if (enemies[j] is RegularEnemy && (enemies[j] as RegularEnemy).HasEnemyComponent(EnemyComponents.BlackSpot)) {
                                isAnyBlackSpot = true;
                                break;
                            }

                            Ninja.Direction jDir = (posRelj.x > 0 ? Ninja.Direction.Right : Ninja.Direction.Left);
                            if (dir == jDir) {
                                isNextEnemyAtSameDir = false;
                                break;
                            }
                        }

                        if (isAnyBlackSpot || isNextEnemyAtSameDir) {
                            continue;
                        }
                    }
                }

                if (enemies[i] is FrogBoss) {
                    // A FrogBoss's side comes from its Index parity: even shoots Left, odd shoots
                    // Right.
                    dir = (enemies[i] as FrogBoss).Index % 2 == 0 ? Ninja.Direction.Left : Ninja.Direction.Right;
                }

                Shell shell;
                // A hit shoots toward dir and records the enemy. A miss shoots the other way,
                // ((int)dir+1)%2, and records null.
                if (Randomizer.GetRandValue(0f, 1f) < settings.accuracy) {
                    shell = gun.Shoot(dir, shellSpeed,false);
                    if (shell != null) {
                        shoots.Add(shell, enemies[i]);
                    }
                } else {
                    shell = gun.Shoot((Ninja.Direction)(((int)dir + 1) % 2), shellSpeed, false);
                    if (shell != null) {
                        shoots.Add(shell, null);
                    }
                }
                
                MaybeUseSkill(i);
                lastShootTime = Time.unscaledTime;
                return;
            }
        }
    }

    /// <summary>
    /// Tried after each aimed shot, at most once per unscaled second. Takes the first ready bonus
    /// in the order FireBall, IceBall, Thunderbolt. It fires at once with more than 10 enemies,
    /// otherwise only if some enemy's relative y is above -600*skillDistance; for example a
    /// skillDistance of 0.5 gives -300.
    /// </summary>
    void MaybeUseSkill(int i) {
        if (Time.unscaledTime - lastSkillTime < 1f) {
            return;
        }

        Bonus bonus = gc.GetBonus(BonusTypes.FireBall);
        if (bonus == null || !bonus.IsReady) {
            bonus = gc.GetBonus(BonusTypes.IceBall);
        }

        if (bonus == null || !bonus.IsReady) {
            bonus = gc.GetBonus(BonusTypes.Thunderbolt);
        }

        if (bonus == null || !bonus.IsReady) {
            return;
        }

        List<Enemy> enemies = gc.enemyGenerator.Enemies;
        if (enemies.Count > 10) {
            bonus.Execute(bonus.Lvl);
            lastSkillTime = Time.unscaledTime;
            return;
        }
        enemies.Sort(delegate(Enemy enemy, Enemy enemy1) { return enemy.transform.localPosition.y > enemy1.transform.localPosition.y ? -1 : 1; });
        for (int j = 0; j < enemies.Count; ++j) {
            Vector2 posRel = transform.parent.InverseTransformPoint(enemies[j].transform.position);
            if (posRel.y > -600*settings.skillDistance) {
                bonus.Execute(bonus.Lvl);
                lastSkillTime = Time.unscaledTime;
                return;
            }
        }
    }

    /// <summary>
    /// Flight time is the distance from the bot to pos divided by the closing speed; the result is
    /// pos minus the enemy's travel in that time. Example: bot y 500, pos 100 and speeds 300+80+20
    /// give 1 s and return 20.
    /// </summary>
    float GetDeflectionY(float pos, float enemySpeed, float shellSpeed) {
        float flightTime = (transform.localPosition.y - pos) / (shellSpeed + enemySpeed + CurWaveInfo.TowerFallSpeed);
        float deltaY = enemySpeed * flightTime;
        return pos - deltaY;
    }
}
