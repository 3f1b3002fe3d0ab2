/// <summary>
/// Sent as a number in BonusExecuteNetMsg; the names are analytics and data names.
/// </summary>
public enum BonusTypes
{
    None,
    DoubleCombo,
    FireBall,
    IceBall,
    Kaomoji,
    Shield,
    ShootSpeed,
    Thunderbolt
}

/// <summary>
/// The spawn pick walks these in this order; sent as a number in RunNewEnemyNetMsg.
/// </summary>
public enum EnemyTypes
{
    None,
    Zombie,
    Slime,
    Spider,
    HeroZombie,
    BomberBoss,
    FistBoss,
    FrogBoss
}

public enum EnemyComponents
{
    Gold,
    Shield,
    Jump,
    Ice,
    Bomb,
    BlackSpot,
    Drunk
}

/// <summary>
/// Idle is the state of an enemy waiting in its pool.
/// </summary>
public enum EnemyState
{
    None,
    Idle,
    PreRunning,
    Running,
    Jumping,
    PreEating,
    Eating,
    PushingOut,
    Blowing
}

/// <summary>
/// Contiguous from 0 (it indexes the quality colours). A duplicate from a chest pays the base gold
/// times this number, so the chest qualities count from 1; Paid (skins bought, never in chests) is 0.
/// </summary>
public enum ItemQualityTypes
{
    Paid,
    Normal,
    Rare,
    Legendary
}

/// <summary>
/// The names are achievement ids and localization keys ("KillBomb" is also reached by its string).
/// </summary>
public enum AchievementTypes
{
    Shoot,
    ShootFail,
    Combo,
    MasterCombo,
    Fail,
    UnlockHero,
    Kill,
    KillBomb
}
