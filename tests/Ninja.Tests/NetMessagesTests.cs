/*
 * Checks that every network message kind survives a round trip. The message is serialized into a
 * NetworkWriter, the bytes are wrapped in a NetworkReader, and NetworkMessage.ReadMessage builds a
 * new instance from them. Each field is then compared with what was written, using values that
 * test the edges of their types.
 */
using Ninja;
using Ninja.NetMessages;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

public class NetMessagesTests
{
    /// <summary>
    /// One message per writer: ToArray hands all the written bytes to a new reader, and ReadMessage
    /// needs T's parameterless constructor (hence new()) to create the copy it fills.
    /// </summary>
    static T RoundTrip<T>(T msg) where T : MessageBase, new()
    {
        var writer = new NetworkWriter();
        msg.Serialize(writer);
        return new NetworkMessage { reader = new NetworkReader(writer.ToArray()) }.ReadMessage<T>();
    }

    [Fact]
    public void EachMessageKindReadsBackEqual()
    {
        var bonus = RoundTrip(new BonusExecuteNetMsg { Type = BonusTypes.IceBall, Coeff = 1.25f });
        Assert.Equal(BonusTypes.IceBall, bonus.Type);
        Assert.Equal(1.25f, bonus.Coeff);

        Assert.Equal("Forest", RoundTrip(new ChangeBackgroundNetMsg("Forest")).BackgroundPrefabName);

        var end = RoundTrip(new EndGameNetMsg { EnemyWin = true, EnemyDeathType = DeathType.TowerFall });
        Assert.True(end.EnemyWin);
        Assert.Equal(DeathType.TowerFall, end.EnemyDeathType);

        // The ID 1234567890123 is larger than 2^32 (4294967296), so a field stored in only 32 bits
        // would lose it. A negative coordinate and a two-element array are also checked.
        var run = RoundTrip(new RunNewEnemyNetMsg
        {
            ID = 1234567890123UL, EnemyType = EnemyTypes.Zombie, LocalPos = new Vector2(-3.5f, 7f),
            Components = new[] { EnemyComponents.Bomb, EnemyComponents.Shield }, BombHP = 2f
        });
        Assert.Equal(1234567890123UL, run.ID);
        Assert.Equal(EnemyTypes.Zombie, run.EnemyType);
        Assert.Equal(-3.5f, run.LocalPos.x);
        Assert.Equal(7f, run.LocalPos.y);
        Assert.Equal(new[] { EnemyComponents.Bomb, EnemyComponents.Shield }, run.Components);
        Assert.Equal(2f, run.BombHP);

        var shoot = RoundTrip(new ShootNetMsg { Direction = Direction.Right, Speed = 900f, ID = 77 });
        Assert.Equal(Direction.Right, shoot.Direction);
        Assert.Equal(900f, shoot.Speed);
        Assert.Equal(77UL, shoot.ID);

        var impulse = RoundTrip(new TowerImpulseNetMsg { Up = true, LocalY = -12.5f });
        Assert.True(impulse.Up);
        Assert.Equal(-12.5f, impulse.LocalY);

        Assert.Equal(5UL, RoundTrip(new ZombieDropShieldNetMsg { ID = 5 }).ID);
        Assert.Equal(6UL, RoundTrip(new ZombieEatHeroNetMsg { ID = 6 }).ID);
        // ulong.MaxValue sets all 64 bits, so a truncated or sign-mixed encoding would fail here.
        Assert.Equal(ulong.MaxValue, RoundTrip(new ZombieJumpNetMsg { ID = ulong.MaxValue }).ID);

        // shellID is checked at 0 and at 300. 300 does not fit in one byte.
        var kill = RoundTrip(new ZombieKillNetMsg { ID = 8, shellID = 0 });
        Assert.Equal(8UL, kill.ID);
        Assert.Equal(0UL, kill.shellID);

        var push = RoundTrip(new ZombiePushOutNetMsg { ID = 9, shellID = 300 });
        Assert.Equal(9UL, push.ID);
        Assert.Equal(300UL, push.shellID);
    }
}
