/*
 * Base for the game's network messages; each subclass reports its NetMessagesTypes value through
 * msgID.
 */
using UnityEngine.Networking;

namespace Ninja.NetMessages
{
    public abstract class NetMessage : MessageBase
    {
        public abstract NetMessagesTypes msgID { get; }
    }
}
