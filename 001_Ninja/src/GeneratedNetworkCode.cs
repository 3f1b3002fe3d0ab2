using UnityEngine.Networking;

namespace Unity
{
    /// <summary>
    /// The array writer and reader that UNet's weaver generated into the game assembly for
    /// RunNewEnemyNetMsg: the count as a packed integer, then each value as an int.
    /// </summary>
    public static class GeneratedNetworkCode
    {
        public static void _WriteArrayEnemyComponents_None(NetworkWriter writer, EnemyComponents[] value)
        {
            if (value == null)
            {
                writer.WritePackedUInt32(0);
                return;
            }
            writer.WritePackedUInt32((uint)value.Length);
            for (int i = 0; i < value.Length; i++)
                writer.Write((int)value[i]);
        }

        public static EnemyComponents[] _ReadArrayEnemyComponents_None(NetworkReader reader)
        {
            var value = new EnemyComponents[reader.ReadPackedUInt32()];
            for (int i = 0; i < value.Length; i++)
                value[i] = (EnemyComponents)reader.ReadInt32();
            return value;
        }
    }
}
