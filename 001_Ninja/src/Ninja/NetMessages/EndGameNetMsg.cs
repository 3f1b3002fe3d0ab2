/*
 * A network message ending a match, telling the receiver whether the enemy won and how it died.
 */
namespace Ninja.NetMessages
{
    using UnityEngine.Networking;

    public class EndGameNetMsg : NetMessage
    {
        public bool EnemyWin;
        public DeathType EnemyDeathType;

        public EndGameNetMsg() {}

        public override NetMessagesTypes msgID { get{return NetMessagesTypes.EndGame;}}

        public override void Serialize(NetworkWriter writer)
        {
            // The bool is written first, then the death type as a 32-bit int; Deserialize reads
            // them back in this order.
            writer.Write(EnemyWin);
            writer.Write((int)EnemyDeathType);
        }

        public override void Deserialize(NetworkReader reader)
        {
            EnemyWin = reader.ReadBoolean();
            EnemyDeathType = (DeathType)reader.ReadInt32();
        }
    }
}
