// Stand-in for UNet's message layer (MessageBase, NetworkMessage, NetworkWriter/Reader): a real little-endian byte format that round-trips.
using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
    public delegate void NetworkMessageDelegate(NetworkMessage netMsg);

    public abstract class MessageBase
    {
        public virtual void Serialize(NetworkWriter writer)
        {
        }

        public virtual void Deserialize(NetworkReader reader)
        {
        }
    }

    public class NetworkMessage
    {
        public short msgType;
        public NetworkConnection conn;
        public NetworkReader reader;

        public TMsg ReadMessage<TMsg>() where TMsg : MessageBase, new()
        {
            var msg = new TMsg();
            msg.Deserialize(reader);
            return msg;
        }
    }

    public class NetworkWriter
    {
        readonly MemoryStream stream = new MemoryStream();
        readonly BinaryWriter w;

        public NetworkWriter()
        {
            w = new BinaryWriter(stream, new UTF8Encoding(false));
        }

        public void Write(int value) { w.Write(value); }
        public void Write(float value) { w.Write(value); }
        public void Write(bool value) { w.Write(value); }
        // Like UNet, a null string goes out as an empty one.
        public void Write(string value) { w.Write(value ?? string.Empty); }
        public void Write(Vector2 value) { w.Write(value.x); w.Write(value.y); }
        // Packed integers: 7 bits a byte, low bits first, high bit set while more bytes follow.
        public void WritePackedUInt32(uint value) { w.Write7BitEncodedInt((int)value); }
        /// <summary>
        /// UNet uses a different packed layout, with one byte for values up to 240, so these bytes
        /// read back only through the reader below.
        /// </summary>
        public void WritePackedUInt64(ulong value) { w.Write7BitEncodedInt64((long)value); }

        public byte[] ToArray()
        {
            w.Flush();
            return stream.ToArray();
        }
    }

    public class NetworkReader
    {
        readonly BinaryReader r;

        public NetworkReader(byte[] buffer)
        {
            r = new BinaryReader(new MemoryStream(buffer), new UTF8Encoding(false));
        }

        public int ReadInt32() { return r.ReadInt32(); }
        public float ReadSingle() { return r.ReadSingle(); }
        public bool ReadBoolean() { return r.ReadBoolean(); }
        public string ReadString() { return r.ReadString(); }
        public Vector2 ReadVector2() { return new Vector2(r.ReadSingle(), r.ReadSingle()); }
        public uint ReadPackedUInt32() { return (uint)r.Read7BitEncodedInt(); }
        public ulong ReadPackedUInt64() { return (ulong)r.Read7BitEncodedInt64(); }
    }
}
