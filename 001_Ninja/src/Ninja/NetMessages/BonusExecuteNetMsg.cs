/*
 * A network message announcing a triggered bonus, with its type and a float coefficient.
 */
namespace Ninja.NetMessages
{
    using UnityEngine.Networking;

    public class BonusExecuteNetMsg : NetMessage
    {
        public BonusTypes Type;
        public float Coeff;

        public BonusExecuteNetMsg()
        {

        }

        public override NetMessagesTypes msgID { get{return NetMessagesTypes.BonusExecute;}}

        public override void Serialize(NetworkWriter writer)
        {
            // The write order must match Deserialize: the enum goes out as a 32-bit int, followed
            // by the float.
            writer.Write((int)Type);
            writer.Write(Coeff);
        }

        public override void Deserialize(NetworkReader reader)
        {
            Type = (BonusTypes)reader.ReadInt32();
            Coeff = reader.ReadSingle();
        }
    }
}
