/*
 * Wave settings for one game mode and net mode, always stored as static data. It holds an ordered
 * list of wave descriptions, one per level, each either a zombie wave or a ninja wave. After
 * deserialization each wave is given its parent and its level index, which the ninja wave's size
 * formula needs for damping. GetWaveInfo clamps the requested level, so levels past the end reuse
 * the last wave. The node links to the player info model.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

public class WavesSettingsModel : DataNode
{
    public override NodeStorageType StorageType
    {
        get { return NodeStorageType.AlwaysStatic; }
    }

    [JsonObject]
    public abstract class WaveInfo : ICloneable
    {
        /// <summary>
        /// Parent and Level are not serialized. Deserialized sets them from the wave's owner and
        /// its position in the list.
        /// </summary>
        [JsonIgnore]
        public WavesSettingsModel Parent = null;

        [JsonIgnore]
        public int Level = 0;
        public float MoveSpeed = 150.0f;

        public abstract object Clone();
    }

    public class WaveZombieInfo : WaveInfo
    {
        public float ShellSpeed = 0.0f;
        public float AutoStartPause = 0.0f;
        public float AutoPauseMin = 0.0f;
        public float AutoPauseMax = 0.0f;

        /// <summary>
        /// The copy keeps the same Parent reference as the original.
        /// </summary>
        public override object Clone()
        {
            return new WaveZombieInfo()
            {
                Parent = this.Parent,
                Level = this.Level,
                MoveSpeed = this.MoveSpeed,

                ShellSpeed = this.ShellSpeed,
                AutoStartPause = this.AutoStartPause,
                AutoPauseMin = this.AutoPauseMin,
                AutoPauseMax = this.AutoPauseMax
            };
        }
    }

    public class WaveNinjaInfo : WaveInfo
    {
        #region Classes
        public class BossSettingsInfo
        {
            public bool GenerateRegularEnemiesAfterBoss = false;
            public float BossMoveSpeed;
            public int GoldPrize;
            public int FirstGoldPrize;
            public int Scores;
            public int FirstScores;
            public int ExperiencePrize;
            public int FirstExperiencePrize;
        }
        #endregion

        public EnemyTypes Boss;
        public BossSettingsInfo BossSettings = null;
        public float GenerationTimeDelta = 0.0f;
        public int WaveSize = 1;
        public float VariationAmount = 0.2f;
        [JsonIgnore]
        private int curWaveSize = 0;
        public float TowerFallSpeed = 0;
        public Dictionary<EnemyTypes, float> EnemyProbs = new Dictionary<EnemyTypes, float>();
        public Dictionary<EnemyComponents, float> EffectsProbs = new Dictionary<EnemyComponents, float>();

        [JsonIgnore]
        public int CurWaveSize
        {
            get
            {
                if (this.IsBossLevel())
                    return this.WaveSize;

                // The random size is drawn once and cached until ResetWaveSize, with 0 meaning not
                // drawn yet. For example, WaveSize 20, variation 0.2, level 4 and damping 0.05
                // give 20 * (1 + r - 0.2) with r between -0.2 and 0.2, so about 12 to 20 after
                // truncation. Past WaveSizeDampingLength no damping applies. A result that
                // truncates to 0 is drawn again on the next read.
                if (this.curWaveSize == 0)
                    this.curWaveSize = (int)(this.WaveSize * (1 + Randomizer.GetRandValue(-VariationAmount, VariationAmount) - (Level <= Parent.WaveSizeDampingLength ? Level * Parent.WaveSizeDamping : 0f)));
                return curWaveSize;
            }
        }

        public override object Clone()
        {
            // BossSettings is shared with the original, while the two probability dictionaries are
            // copied into new ones.
            return new WaveNinjaInfo()
            {
                Parent = this.Parent,
                Level = this.Level,
                MoveSpeed = this.MoveSpeed,

                BossSettings = this.BossSettings,
                GenerationTimeDelta = this.GenerationTimeDelta,
                WaveSize = this.WaveSize,
                VariationAmount = this.VariationAmount,
                Boss = this.Boss,
                TowerFallSpeed = this.TowerFallSpeed,
                EnemyProbs = new Dictionary<EnemyTypes, float>(this.EnemyProbs),
                EffectsProbs = new Dictionary<EnemyComponents, float>(this.EffectsProbs)
            };
        }

        public void ResetWaveSize()
        {
            this.curWaveSize = 0;
        }

        public bool IsBossLevel()
        {
            return Boss != EnemyTypes.None;
        }
    }

    [JsonProperty]
    public List<WaveInfo> WaveInfoes = new List<WaveInfo>();

    [JsonProperty]
    public Ninja.GameMode GameMode;

    [JsonProperty]
    public Ninja.NetMode NetMode;

    [JsonProperty]
    public float WaveSizeDamping = 0.05f;

    [JsonProperty]
    public int WaveSizeDampingLength = 10;

    public SimpleModelLink<PlayerInfoModel> PlayerInfo = new SimpleModelLink<PlayerInfoModel>("Player.PlayerInfo");

    public WavesSettingsModel(string name) : base(name)
    {
    }

    public WaveInfo GetWaveInfo(int level)
    {
        // Negative levels map to the first wave and levels past the end map to the last. The list
        // must not be empty.
        return this.WaveInfoes[Mathf.Clamp(level, 0, this.WaveInfoes.Count - 1)];
    }

    protected override void Deserialized()
    {
        for (int i = 0; i < WaveInfoes.Count; i++)
        {
            // Level equals the wave's index in the list, which CurWaveSize uses for damping.
            WaveInfoes[i].Parent = this;
            WaveInfoes[i].Level = i;
        }
        base.Deserialized();
    }

    public override List<IModelLink> GetLinks()
    {
        return new List<IModelLink>() { PlayerInfo };
    }
}
