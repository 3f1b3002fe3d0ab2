/// <summary>
/// In NetGameController's registration order; the UNet message id is 47 + the number.
/// </summary>
public enum NetMessagesTypes
{
    Shoot,
    RunNewEnemy,
    ZombieJump,
    ZombieDropShield,
    ZombiePushOut,
    ZombieKill,
    ZombieEatHero,
    TowerImpulse,
    EndGame,
    BonusExecute,
    ChangeBackground
}
