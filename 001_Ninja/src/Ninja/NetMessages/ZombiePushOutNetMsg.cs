/*
 * A network message reporting an enemy being pushed out, with its ID and the weapon shell's ID.
 */
namespace Ninja.NetMessages
{
    using UnityEngine.Networking;

    public class ZombiePushOutNetMsg : NetMessage
    {
        public ulong ID;
        public ulong shellID;

        public ZombiePushOutNetMsg()
        {

        }
        /// <summary>
        /// This constructor accepts the base Enemy type, and a null shell becomes shellID 0.
        /// </summary>
        public ZombiePushOutNetMsg(Enemy enemy, Weapon shell)
        {
            ID = enemy.ID;
            shellID = shell == null ? 0 : shell.ID;
        }

        public override NetMessagesTypes msgID { get{return NetMessagesTypes.ZombiePushOut;}}

        public override void Serialize(NetworkWriter writer)
        {
            // Both IDs are packed, with the enemy ID first; Deserialize must keep that order.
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
