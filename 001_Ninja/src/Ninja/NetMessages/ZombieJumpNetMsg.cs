/*
 * A network message naming, by ID, the enemy that jumped.
 */
namespace Ninja.NetMessages
{
    using UnityEngine.Networking;

    public class ZombieJumpNetMsg : NetMessage
    {
        public ulong ID;

        public ZombieJumpNetMsg()
        {
        }

        public ZombieJumpNetMsg(RegularEnemy enemy)
        {
            // Only the ID travels, written and read as a packed UInt64.
            ID = enemy.ID;
        }

        public override NetMessagesTypes msgID { get{return NetMessagesTypes.ZombieJump;}}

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
