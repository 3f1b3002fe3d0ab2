// Stand-in for UNet's NetworkBehaviour, NetworkIdentity, NetworkInstanceId and the Command/ClientRpc/SyncVar attributes (no spawning: nothing connects).
using System;

namespace UnityEngine.Networking
{
    public class NetworkBehaviour : MonoBehaviour
    {
        // Set when a connection spawns this object as its own player, which never happens here.
        public bool isLocalPlayer { get; internal set; }

        public virtual void OnStartAuthority()
        {
        }
    }

    public class NetworkIdentity : MonoBehaviour
    {
    }

    public struct NetworkInstanceId
    {
        public readonly uint Value;

        public NetworkInstanceId(uint value)
        {
            Value = value;
        }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class CommandAttribute : Attribute
    {
        public int channel;
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ClientRpcAttribute : Attribute
    {
        public int channel;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SyncVarAttribute : Attribute
    {
        public string hook;
    }
}
