/*
 * A network message that recreates an enemy on the peer from its ID, type, local position and
 * component list, plus bomb HP when a Bomb component is present. The sending side builds it from a
 * live RegularEnemy, and the receiving side fills an empty instance through Deserialize.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Ninja.NetMessages
{
    using UnityEngine.Networking;

    public partial class RunNewEnemyNetMsg : NetMessage
    {
        public ulong ID;
        public EnemyTypes EnemyType;
        public EnemyComponents[] Components;
        public float BombHP;
        public Vector2 LocalPos;
 
        public RunNewEnemyNetMsg()
        {

        }

        public RunNewEnemyNetMsg(RegularEnemy enemy)
        {
            ID = enemy.ID;
            EnemyType = enemy.EnemyType;
            // The Vector3 local position is stored as a Vector2, which drops z.
            LocalPos = enemy.transform.localPosition;
            Dictionary<EnemyComponents, EnemyComponent>.KeyCollection keys = enemy.Components.Keys;
            Components = new EnemyComponents[keys.Count];
            int i = 0;
            // Component keys are copied in the dictionary's enumeration order. BombHP stays 0 when
            // the enemy has no Bomb component.
            foreach(EnemyComponents key in keys)
            {
                Components[i++] = key;
                if (key == EnemyComponents.Bomb)
                    BombHP = enemy.GetEnemyComponent<EnemyBomb>(EnemyComponents.Bomb).HP;
            }
        }

        public override NetMessagesTypes msgID { get{return NetMessagesTypes.RunNewEnemy;}}

        public override void Serialize(NetworkWriter writer)
        {
            writer.Write(LocalPos);
            // The packed encoding stores small IDs in fewer bytes.
            writer.WritePackedUInt64(ID);
            writer.Write((int)EnemyType);
            Unity.GeneratedNetworkCode._WriteArrayEnemyComponents_None(writer, Components);
            // BombHP is written even when it is zero. The order LocalPos, ID, type, components, HP
            // must stay identical in Deserialize, including the paired array helper.
            writer.Write(BombHP);
        }

        public override void Deserialize(NetworkReader reader)
        {   
            LocalPos = reader.ReadVector2();
            ID = reader.ReadPackedUInt64();
            EnemyType = (EnemyTypes)reader.ReadInt32();
            Components = Unity.GeneratedNetworkCode._ReadArrayEnemyComponents_None(reader);
            BombHP = reader.ReadSingle();
        }
    }
}
