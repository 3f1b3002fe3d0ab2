/*
 * A network message carrying a tower impulse: an up flag and a local Y value.
 */
namespace Ninja.NetMessages
{
    using UnityEngine.Networking;

    public class TowerImpulseNetMsg : NetMessage
    {
        public bool Up;
        public float LocalY;

        public TowerImpulseNetMsg()
        {
        }

        public override NetMessagesTypes msgID { get{return NetMessagesTypes.TowerImpulse;}}

        public override void Serialize(NetworkWriter writer)
        {
            // The bool is written before the float, and Deserialize mirrors this order.
            writer.Write(Up);
            writer.Write(LocalY);
        }

        public override void Deserialize(NetworkReader reader)
        {
            Up = reader.ReadBoolean();
            LocalY = reader.ReadSingle();
        }
    }
}
