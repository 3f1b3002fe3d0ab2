/*
 * A network message naming, by ID, the enemy that dropped its shield.
 */
namespace Ninja.NetMessages
{
    using UnityEngine.Networking;

    public class ZombieDropShieldNetMsg : NetMessage
    {
        public ulong ID;

        public ZombieDropShieldNetMsg()
        {

        }

        public ZombieDropShieldNetMsg(RegularEnemy enemy)
        {
            // Only the enemy's ID is kept, and it is written in packed form so small IDs take
            // fewer bytes.
            ID = enemy.ID;
        }

        public override NetMessagesTypes msgID { get{return NetMessagesTypes.ZombieDropShield;}}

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
