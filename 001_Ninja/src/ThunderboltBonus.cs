/*
 * Defines the thunderbolt projectile. On its first Execute call, it leaves its flight path and
 * tweens onto the hit enemy. CoreExecute then applies the base hit, pushes out up to enemiesNum
 * other enemies ordered by height, and draws lightning from the shell to each one. On breakdown,
 * the target is killed when it is a RegularEnemy.
 */
using UnityEngine;
using System.Collections.Generic;
using Spine;
using Spine.Unity;
using System;
using DG.Tweening;

public class ThunderboltBonus : Shell {

    public GameObject explosion;
    public SkeletonAnimation skeleton;

    private Enemy targetEnemy;

    public float enemiesNum;

    private bool directionalMovement;

    public override void Shoot(float speed, float damage, Vector3 target, Action<Shell> onPushCallBack, bool slowMode = false)
    {
        // Shells are reused from the pool, so the redirect flag and target are cleared on every
        // shot.
        directionalMovement = false;
        targetEnemy = null;
        base.Shoot(speed, damage, target, onPushCallBack, slowMode);
        skeleton.AnimationState.SetAnimation(0, "fly", true);
    }

    public override void BreakDown(bool fail)
    {
        base.BreakDown(fail);

        if (targetEnemy is RegularEnemy)
        {
            targetEnemy.Kill();
        }
    }

    protected override void AnimateBreakDown(bool fail)
    {
        LeanTween.cancel(gameObject);
        skeleton.AnimationState.SetAnimation(0, "explode", false);
        skeleton.AnimationState.Complete -= AnimationState_Complete;
        skeleton.AnimationState.Complete += AnimationState_Complete;
        DeathEffect();
    }

    void AnimationState_Complete (TrackEntry entry)
    {
        skeleton.AnimationState.Complete -= AnimationState_Complete;
        Push();
    }

    public override void Execute(Enemy enemy)
    {
        // Only the first hit redirects the shell; later calls are ignored until the next Shoot.
        if (directionalMovement)
        {
            return;
        }
        directionalMovement = true;
        LeanTween.cancel(gameObject);

        startPos = transform.position;
        targetEnemy = enemy;
        // The position is interpolated each frame by MoveToEnemy, which reads the target's current
        // position so the shell follows a moving enemy over 0.2.
        LeanTween.value(gameObject, MoveToEnemy, 0f, 1f, 0.2f);
    }
    private Vector3 startPos;
    void MoveToEnemy(float val)
    {
        transform.position = startPos + (targetEnemy.transform.position - startPos) * val;
    }

    public Lightings LightingsPrefab;

    public void CoreExecute(Enemy enemy)
    {
        targetEnemy = enemy;

        base.Execute(enemy);

        // The list is a copy, so removing the hit enemy and sorting do not change the generator's
        // list.
        List<Enemy> enemies = new List<Enemy>(SceneLayerHelper.GameController(SceneLayer).enemyGenerator.Enemies);
        enemies.Remove(enemy);
        enemies.Sort((enemy1, enemy2) =>
        {
            // Sorts by local y, highest first. With enemiesNum 3 and five other enemies, the three
            // highest are pushed out.
            return enemy1.transform.localPosition.y > enemy2.transform.localPosition.y ? -1 : 1;
        });
        for (int i = 0; i < Math.Min(enemies.Count, enemiesNum); i++)
        {
            enemies[i].PushOut(this);
            //создаем молнию к врагу
            Lightings lightings = GameObject.Instantiate(LightingsPrefab.gameObject, SceneLayerHelper.GameController(SceneLayer).tower.transform).GetComponent<Lightings>();
            lightings.UpdatePositions(transform, enemies[i].transform);
        }
    }

}
