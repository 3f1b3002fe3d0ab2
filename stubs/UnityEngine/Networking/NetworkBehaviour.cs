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
        public NetworkInstanceId netId;
    }

    public struct NetworkInstanceId : IEquatable<NetworkInstanceId>
    {
        public readonly uint Value;

        public NetworkInstanceId(uint value)
        {
            Value = value;
        }

        public bool Equals(NetworkInstanceId other) { return Value == other.Value; }
        public override bool Equals(object obj) { return obj is NetworkInstanceId && Equals((NetworkInstanceId)obj); }
        public override int GetHashCode() { return (int)Value; }
        public override string ToString() { return Value.ToString(); }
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
