/*
 * Drives a player-controlled zombie in zombie mode: in active mode, any left or right tap makes
 * the running zombie jump. StartRun spawns a hero zombie from the enemy generator and drops its
 * shield component. Each frame until that zombie is pushed, it checks every shell whose collider
 * is on; a shell below the zombie scores one point and has its collider switched off, so it counts
 * once.
 */
using UnityEngine;

public class ZombieHeroController : MonoBehaviourEx
{
    protected RegularEnemy enemy;
    
    protected Ninja.Game gameController
    {
        get { return SceneLayerHelper.GameController(SceneLayer); }
    }

    public void Init()
    {
    }

    public void Tap()
    {
        if (enemy != null && enemy.State == EnemyState.Running)
        {
          enemy.Jump.DoJump();  
        }
    }

    public void SetActiveMode(bool active)
    {
        // Switching modes forgets the current zombie. Handlers are removed before being added, so
        // repeated calls keep a single subscription.
        enemy = null;
        GameInterfaceView.OnLeftTap -= Tap;
        GameInterfaceView.OnRightTap -= Tap;
        if (active)
        {
            GameInterfaceView.OnLeftTap += Tap;
            GameInterfaceView.OnRightTap += Tap;
        }
    }
    
    public void StartRun()
    {
        if (enemy != null)
        {
            // The previous zombie's handler is removed, so its later push does not clear the new
            // one.
            enemy.OnPushCallBack -= Enemy_OnPushCallBack;
        }

        enemy = gameController.enemyGenerator.GenerateEnemy(
            Ninja.Direction.Left,
            0,
            EnemyTypes.HeroZombie,
            null
        );
        enemy.DropEnemyComponent(EnemyComponents.Shield, true);
        enemy.OnPushCallBack += Enemy_OnPushCallBack;
        enemy.StartRun();
        
        // Removed first so a StartRun before the enemy is pushed keeps one copy; it comes off when
        // the enemy is pushed.
        InstancesManager.OnUpdate -= InstancesManager_OnUpdate;
        InstancesManager.OnUpdate += InstancesManager_OnUpdate;
    }

    void InstancesManager_OnUpdate()
    {
        // Unity's overloaded bool check also treats a destroyed zombie as absent.
        if (!enemy)
        {
            return;
        }
        for (var i = 0; i < gameController.gun.Shells.Count; i++)
        {
            var shell = gameController.gun.Shells[i];
            var col = shell.GetComponent<Collider2D>();
            if (col == null || !col.enabled)
            {
                continue;
            }

            if (shell.transform.position.y < enemy.transform.position.y)
            {
                col.enabled = false;
                gameController.AddZombieScores(1);
            }
        }
    }

    private void Enemy_OnPushCallBack(Enemy obj)
    {
        InstancesManager.OnUpdate -= InstancesManager_OnUpdate;
        enemy = null;
    }
    
    protected override void OnDestroy()
    {
        base.OnDestroy();
        GameInterfaceView.OnLeftTap -= Tap;
        GameInterfaceView.OnRightTap -= Tap;
        InstancesManager.OnUpdate -= InstancesManager_OnUpdate;
    }
}
