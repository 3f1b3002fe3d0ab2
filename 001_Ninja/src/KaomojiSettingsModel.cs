using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

/// <summary>
/// Reaction faces, split into normal and death types.
/// </summary>
public class KaomojiSettingsModel : DataNode
{
    [JsonProperty] 
    public List<Emo> Emos = new List<Emo>();

    public enum EmoType
    {
        Normal,
        Death
    }

    public Emo GetRandomEmo(EmoType type, int lvl)
    {
        var curTypeEmos = Emos.FindAll(e => e.Type == type);
        // Picks among the first min(lvl, count) emos of this type, so higher levels widen the
        // pool. A type with no entries or lvl of 0 leaves an empty range and gives null.
        if (Math.Min(lvl, curTypeEmos.Count) <= 0)
            return null;
        return curTypeEmos[Randomizer.GetRandValue(0, Math.Min(lvl, curTypeEmos.Count))];
    }

    public class Emo : ICloneable
    {
        public EmoType Type;
        public string Bubble;
        public string Label;

        public object Clone()
        {
            return new Emo
                   {
                           Type = Type,
                           Bubble = Bubble,
                           Label = Label
                   };
        }
    }
}
