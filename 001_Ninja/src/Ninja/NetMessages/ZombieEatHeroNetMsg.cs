/*
 * A network message naming, by ID, the enemy that ate the hero.
 */
namespace Ninja.NetMessages
{
    using UnityEngine.Networking;

    public class ZombieEatHeroNetMsg : NetMessage
    {
        public ulong ID;

        public ZombieEatHeroNetMsg()
        {
        }

        public ZombieEatHeroNetMsg(RegularEnemy enemy)
        {
            // The message carries nothing but this ID, which is sent packed in both directions.
            ID = enemy.ID;
        }

        public override NetMessagesTypes msgID { get{return NetMessagesTypes.ZombieEatHero;}}

        public override void Serialize(NetworkWriter writer)
        {
            writer.WritePackedUInt64(ID);
        }

        public override void Deserialize(NetworkReader reader)
        {
            ID = reader.ReadPackedUInt64();
        }
    }
}
