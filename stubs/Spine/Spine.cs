// Stand-in for the Spine runtime (spine-csharp 3.6): skeleton data, skeleton and an AnimationState whose tracks advance in time.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    public class EventData
    {
        public EventData(string name) { Name = name; }
        public string Name { get; private set; }
    }

    public class Event
    {
        public Event(float time, EventData data) { Time = time; Data = data; }
        public EventData Data { get; private set; }
        public float Time { get; private set; }
    }

    /// <summary>An animation reduced to what the game sees of it: its length and its keyed events.</summary>
    public class Animation
    {
        public Animation(string name, float duration) { Name = name; Duration = duration; }
        public string Name { get; private set; }
        public float Duration { get; private set; }
        public readonly List<Event> Events = new List<Event>();
    }

    public class Skin
    {
        public Skin(string name) { Name = name; }
        public string Name { get; private set; }
    }

    public class SlotData
    {
        public SlotData(string name, string attachmentName) { Name = name; AttachmentName = attachmentName; }
        public string Name { get; private set; }
        public string AttachmentName { get; private set; }
    }

    public class SkeletonData
    {
        public readonly List<Animation> Animations = new List<Animation>();
        public readonly List<SlotData> Slots = new List<SlotData>();
        public readonly List<Skin> Skins = new List<Skin>();

        public Animation FindAnimation(string name) { return Animations.Find(a => a.Name == name); }
        public Skin FindSkin(string name) { return Skins.Find(s => s.Name == name); }
    }

    public class AnimationStateData
    {
        public AnimationStateData(SkeletonData skeletonData) { SkeletonData = skeletonData; }
        public SkeletonData SkeletonData { get; private set; }
    }

    public class Slot
    {
        public Slot(SlotData data) { Data = data; AttachmentName = data.AttachmentName; }
        public SlotData Data { get; private set; }
        /// <summary>The name of the attachment shown in the slot (null: none).</summary>
        public string AttachmentName { get; set; }
    }

    public class Skeleton
    {
        public readonly List<Slot> Slots = new List<Slot>();
        public bool flipX;
        public float R = 1f, G = 1f, B = 1f, A = 1f;

        public Skeleton(SkeletonData data)
        {
            Data = data;
            foreach (var s in data.Slots) Slots.Add(new Slot(s));
        }

        public SkeletonData Data { get; private set; }
        public Skin Skin { get; private set; }
        public bool FlipX { get { return flipX; } set { flipX = value; } }

        public void SetToSetupPose()
        {
            foreach (var s in Slots) s.AttachmentName = s.Data.AttachmentName;
        }

        public Slot FindSlot(string slotName) { return Slots.Find(s => s.Data.Name == slotName); }

        /// <summary>Shows the named attachment in the slot; a slot the skeleton lacks is left alone (its art is absent here).</summary>
        public void SetAttachment(string slotName, string attachmentName)
        {
            var slot = FindSlot(slotName);
            if (slot != null) slot.AttachmentName = attachmentName;
        }

        /// <summary>Sets the skin by name; a skin the data lacks still becomes the current skin by that name.</summary>
        public void SetSkin(string skinName)
        {
            Skin = Data.FindSkin(skinName) ?? new Skin(skinName);
        }

        public void SetColor(Color color)
        {
            R = color.r; G = color.g; B = color.b; A = color.a;
        }
    }

    public class TrackEntry
    {
        internal TrackEntry next;
        internal float lastTime = -1f; // track time at the previous update; -1 before the first

        public Animation Animation { get; internal set; }
        public bool Loop { get; set; }
        public float TrackTime { get; set; }
        public float Alpha { get; set; }
        internal float Delay;

        public event AnimationState.TrackEntryDelegate Complete;
        public event AnimationState.TrackEntryEventDelegate Event;

        internal void OnComplete() { if (Complete != null) Complete(this); }
        internal void OnEvent(Event e) { if (Event != null) Event(this, e); }
    }

    /// <summary>
    /// Tracks of entries. Update(delta) advances each current entry; an entry completes when its animation's
    /// duration has passed (every loop when looping), and a queued entry takes over when its delay is reached.
    /// Events are raised after the tracks have advanced, entry listeners first.
    /// </summary>
    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);
        public delegate void TrackEntryEventDelegate(TrackEntry trackEntry, Event e);

        public event TrackEntryDelegate Complete;
        public event TrackEntryEventDelegate Event;

        readonly List<TrackEntry> tracks = new List<TrackEntry>();
        readonly List<KeyValuePair<TrackEntry, Event>> pending = new List<KeyValuePair<TrackEntry, Event>>(); // a null Event is a completion

        public AnimationState(AnimationStateData data) { Data = data; }

        public AnimationStateData Data { get; private set; }

        TrackEntry NewEntry(string animationName, bool loop)
        {
            var anim = Data.SkeletonData.FindAnimation(animationName) ?? new Animation(animationName, 0f); // unknown: lasts no time
            return new TrackEntry { Animation = anim, Loop = loop, Alpha = 1f };
        }

        public TrackEntry GetCurrent(int trackIndex)
        {
            return trackIndex < tracks.Count ? tracks[trackIndex] : null;
        }

        void SetCurrent(int trackIndex, TrackEntry entry)
        {
            while (tracks.Count <= trackIndex) tracks.Add(null);
            tracks[trackIndex] = entry;
        }

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            var entry = NewEntry(animationName, loop);
            SetCurrent(trackIndex, entry);
            return entry;
        }

        public TrackEntry SetEmptyAnimation(int trackIndex, float mixDuration)
        {
            return SetAnimation(trackIndex, "<empty>", false);
        }

        /// <summary>Queues an animation after the last one of the track; delay &lt;= 0 means when that one ends.</summary>
        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            var entry = NewEntry(animationName, loop);
            var last = GetCurrent(trackIndex);
            if (last == null)
            {
                entry.Delay = delay;
                SetCurrent(trackIndex, entry);
                return entry;
            }
            while (last.next != null) last = last.next;
            if (delay <= 0f)
            {
                float d = last.Animation.Duration;
                delay = d == 0f ? 0f : delay + (last.Loop ? d * (1 + (int)(last.TrackTime / d)) : d);
            }
            entry.Delay = delay;
            last.next = entry;
            return entry;
        }

        public void ClearTracks() { tracks.Clear(); }

        public void Update(float delta)
        {
            for (int i = 0; i < tracks.Count; i++)
            {
                var e = tracks[i];
                if (e == null) continue;
                float d = delta;
                if (e.Delay > 0f)
                {
                    e.Delay -= d;
                    if (e.Delay > 0f) continue;
                    d = -e.Delay;
                    e.Delay = 0f;
                }
                e.TrackTime += d;
                Advance(e);
                var n = e.next;
                if (n != null && e.TrackTime >= n.Delay)
                {
                    n.TrackTime = e.TrackTime - n.Delay;
                    n.Delay = 0f;
                    tracks[i] = n;
                }
            }
            var fire = pending.ToArray();
            pending.Clear();
            foreach (var p in fire)
            {
                if (p.Value == null)
                {
                    p.Key.OnComplete();
                    if (Complete != null) Complete(p.Key);
                }
                else
                {
                    p.Key.OnEvent(p.Value);
                    if (Event != null) Event(p.Key, p.Value);
                }
            }
        }

        // Queues the events keyed between the previous and the current time, and the completion if the end was passed.
        void Advance(TrackEntry e)
        {
            float dur = e.Animation.Duration, last = e.lastTime, now = e.TrackTime;
            e.lastTime = now;
            if (!e.Loop || dur <= 0f)
            {
                Keys(e, last, Math.Min(now, dur));
                if (e.Loop || (now >= dur && last < dur)) pending.Add(new KeyValuePair<TrackEntry, Event>(e, null));
                return;
            }
            float lastMod = last < 0f ? -1f : last % dur, nowMod = now % dur;
            if ((int)(now / dur) == (int)(Math.Max(last, 0f) / dur))
            {
                Keys(e, lastMod, nowMod);
                return;
            }
            Keys(e, lastMod, dur);
            pending.Add(new KeyValuePair<TrackEntry, Event>(e, null));
            Keys(e, -1f, nowMod);
        }

        void Keys(TrackEntry e, float after, float upTo)
        {
            foreach (var ev in e.Animation.Events)
                if (ev.Time > after && ev.Time <= upTo) pending.Add(new KeyValuePair<TrackEntry, Event>(e, ev));
        }
    }
}
