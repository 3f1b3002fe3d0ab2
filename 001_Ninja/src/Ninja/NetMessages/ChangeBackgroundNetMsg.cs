/*
 * A network message telling the peer which background prefab to switch to, identified by name.
 */
namespace Ninja.NetMessages
{
    using UnityEngine.Networking;

    public class ChangeBackgroundNetMsg : NetMessage
    {
        public string BackgroundPrefabName;

        /// <summary>
        /// The empty constructor lets the receiver create the message before Deserialize fills in
        /// the name.
        /// </summary>
        public ChangeBackgroundNetMsg() {}

        public ChangeBackgroundNetMsg(string backgroundPrefabName)
        {
            BackgroundPrefabName = backgroundPrefabName;
        }

        public override NetMessagesTypes msgID { get{return NetMessagesTypes.ChangeBackground;}}

        public override void Serialize(NetworkWriter writer)
        {
            writer.Write(BackgroundPrefabName);
        }

        public override void Deserialize(NetworkReader reader)
        {
            BackgroundPrefabName = reader.ReadString();
        }
    }
}
