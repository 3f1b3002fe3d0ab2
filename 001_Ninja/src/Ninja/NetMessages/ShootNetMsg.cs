/*
 * A network message for a shot, carrying a direction, a speed and an ID.
 */
namespace Ninja.NetMessages
{
    using UnityEngine.Networking;

    public class ShootNetMsg : NetMessage
    {
        public Direction Direction;
        public float Speed;
        public ulong ID;

        public ShootNetMsg()
        {

        }

        public override NetMessagesTypes msgID { get{return NetMessagesTypes.Shoot;}}

        public override void Serialize(NetworkWriter writer)
        {
            // Direction is written as a 32-bit int and the ID in packed form. Deserialize reads
            // the three fields in this same order.
            writer.Write((int)Direction);
            writer.Write(Speed);
            writer.WritePackedUInt64(ID);
        }

        public override void Deserialize(NetworkReader reader)
        {
            Direction = (Direction)reader.ReadInt32();
            Speed = reader.ReadSingle();
            ID = reader.ReadPackedUInt64();
        }
    }
}
