/*
 * Base for attachments on a RegularEnemy: Init binds the owner, Hit reports false by default, and
 * Drop moves the component to the owner's parent before unbinding it.
 */
using UnityEngine;

public class EnemyComponent : PoolMonoBehaviourEx 
{
    protected RegularEnemy enemy;

    public virtual void Init(RegularEnemy enemy)
    {
        this.enemy = enemy;
    }

    public virtual void StartRun()
    {
    }

    public virtual bool Hit(Weapon shell)
    {
        return false;
    }

    public virtual void Drop()
    {
        transform.parent = enemy.transform.parent;
        enemy = null;
    }

    public override void OnPush()
    {
        base.OnPush();
        enemy = null;
    }
}
