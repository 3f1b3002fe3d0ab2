/*
 * Provides the shield skill, which has a limited number of charges. Each charge pushes back or
 * destroys the enemies above a height threshold and plays a one-shot animation. Init gives Lvl / 5
 * charges beyond the first use, and IsReady stays true while the count is not negative. The reach
 * grows geometrically with level through GetPower.
 */
using UnityEngine;
using System.Collections.Generic;
using Spine.Unity;

public class BonusShield : Bonus {
    /// <summary>
    /// Growth rate per level that GetPower compounds.
    /// </summary>
    public float radius = 0.1f;

    public SkeletonAnimation skeleton;

    private int shieldNum;

    public float Radius {
        get {
            // Fraction of the hero-to-spawn distance that the shield reaches: radius 0.1 at Lvl 2
            // gives 1.1^3 - 1 = 0.331.
            return GetPower(Lvl) - 1;
        }
    }

    #region implemented abstract members of Bonus

    public override BonusTypes Type {
        get {
            return BonusTypes.Shield;
        }
    }

    public override bool IsReady {
        get {
            return shieldNum >= 0;
        }
    }

    public override void Init (bool newGame, bool netGame)
    {
        base.Init (newGame, netGame);
        // Lvl 7 gives 1, and because IsReady accepts 0, the shield can be used twice before
        // Execute deactivates it at -1.
        shieldNum = Lvl / 5;
    }

    public override void Execute (float lvl)
    {
        shieldNum--;
        if (!IsReady) {
            IsActive = false;
        }

        List<Enemy> enemies = gameController.enemyGenerator.Enemies;
        // The threshold lies Radius of the way from the hero toward the spawn point, minus 150.
        // With hero y 200, spawn y 1200 and Radius 0.331, it is 200 - 0.331 * (-1000) - 150 = 381,
        // so enemies below y 381 are skipped.
        float thresholdY = gameController.hero.transform.position.y - Radius* (gameController.hero.transform.position.y - gameController.enemyGenerator.spawnPoint.transform.position.y)-150;
        for (int i = 0; i < enemies.Count; i++) {
            if(enemies[i].transform.position.y < thresholdY)
            {
                continue;
            }

            // Non-boss enemies in PreEating are blown up; every other enemy that passes the
            // threshold, bosses included, is pushed out.
            if (enemies [i].State == EnemyState.PreEating && !(enemies[i] is BossEnemy)) {
                enemies [i].BlowUp (null);
            } else {
                enemies [i].PushOut (null);
            }
        }

        if (skeleton != null) {
            skeleton.gameObject.SetActive (true);
            skeleton.Skeleton.SetToSetupPose ();
            // The skeleton is shown from its setup pose, plays "animation" once, and hides again
            // in State_Complete, which also removes this handler.
            skeleton.AnimationState.Complete += State_Complete;
            skeleton.AnimationState.SetAnimation (0, "animation", false);
        }

        base.Execute (lvl);
    }

    public override string GetPowerDescription(string descr, int lvl)
    {
        string locDescr = LocalizationManager.GetLocalizedString(descr);
        // The first value is the percentage growth, and the second is (lvl + 1) / 5 + 1.
        return string.Format(locDescr, (int)((GetPower(lvl) - 1) * 100), (lvl + 1) / 5 + 1);
    }

    private float GetPower(float lvl)
    {
        return Mathf.Pow(1 + radius, lvl + 1);
    }

    private void State_Complete (Spine.TrackEntry entry)
    {
        skeleton.AnimationState.Complete -= State_Complete;
        skeleton.gameObject.SetActive (false);
    }

    #endregion
}
