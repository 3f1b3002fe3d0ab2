/*
 * A network message reporting an enemy kill, with the enemy's ID and the ID of the weapon shell.
 */
namespace Ninja.NetMessages
{
    using UnityEngine.Networking;

    public class ZombieKillNetMsg : NetMessage
    {
        public ulong ID;
        public ulong shellID;

        public ZombieKillNetMsg()
        {

        }

        public ZombieKillNetMsg(RegularEnemy enemy, Weapon shell)
        {
            ID = enemy.ID;
            // A null shell is sent as shellID 0.
            shellID = shell == null ? 0 : shell.ID;
        }

        public override NetMessagesTypes msgID { get{return NetMessagesTypes.ZombieKill;}}

        public override void Serialize(NetworkWriter writer)
        {
            // Both IDs are packed, with the enemy ID first; Deserialize reads them in this order.
            writer.WritePackedUInt64(ID);
            writer.WritePackedUInt64(shellID);
        }

        public override void Deserialize(NetworkReader reader)
        {
            ID = reader.ReadPackedUInt64();
            shellID = reader.ReadPackedUInt64();
        }
    }
}
