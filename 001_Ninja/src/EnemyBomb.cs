/*
 * Gives an enemy a bomb with random hit points, counted down by each shell's damage and shown on a
 * label in units of the gun's shot damage. When hit points run out, or any Explosion hits it, the
 * bomb drops: it spawns a pooled explosion at its own position under the tower, records the kill
 * for achievements and quests, and returns to the pool.
 */
using UnityEngine;
using Ninja;

public class EnemyBomb : EnemyComponent 
{
    public GameObject bomb;

    public Explosion ExplosionPrefab;

    public TextMesh counterLabel;

    public int maxHP;
    
    public int minHP;

    protected float hp;

    private float shootDamage;

    private Game gameController;

    public float HP
    {
        get
        {
            return hp;
        }

        set
        {
            hp = value;
            UpdateView();
        }
    }

    public override void Init(RegularEnemy enemy)
    {
        base.Init(enemy);
        hp = Randomizer.GetRandValue(minHP, maxHP + 1);
        gameController = SceneLayerHelper.GameController(gameObject.SceneLayer());
        shootDamage = gameController.gun.Skin.ShootDamage;
        counterLabel.GetComponent<Renderer>().sortingOrder = 4;
        UpdateView();
    }

    public override bool Hit(Weapon shell)
    {
        hp -= shell.Damage;
        UpdateView();

        // An Explosion always drops the bomb, and the bomb's Drop spawns a further Explosion.
        if (hp <= 0 || shell is Explosion)
        {
            enemy.DropEnemyComponent(EnemyComponents.Bomb, false);
        }

        if (shell != null)
        {
            shell.BreakDown(false);
        }

        return hp > 0;
    }

    public override void Drop()
    {
        base.Drop();

        Explosion explosion = ElementsFactory.Instance.poolManager.PopOrCreate<Explosion>(ExplosionPrefab);
        explosion.transform.parent = gameController.tower.transform;
        explosion.transform.position = transform.position;
        explosion.MakeExplosion();

        AchievementsController.Instance.DoForAchieve<AchieveCounterData>("KillBomb", d => d.AddValue(1));
        QuestController.Instance.Notify("KillBomb");

        Push();
    }

    public void UpdateView()
    {
        // With 25 hit points and a shot damage of 10 the label reads 2.5; it hides once hp reaches
        // zero.
        counterLabel.text = (hp / shootDamage).ToString();
        counterLabel.gameObject.SetActive(hp > 0);
    }
}
