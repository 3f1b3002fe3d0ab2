// Stand-in for spine-unity (the game's copy): the skeleton data asset and the SkeletonAnimation component that runs on engine frames.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Spine.Unity
{
    public interface ISkeletonAnimation
    {
        Skeleton Skeleton { get; }
    }

    /// <summary>
    /// The skeleton's data. No Spine export is read here: the asset lists its animations (with their durations
    /// and keyed events), its slots and its skins. A blank asset has none, so every animation lasts no time.
    /// </summary>
    public class SkeletonDataAsset : ScriptableObject
    {
        [Serializable]
        public class AnimationInfo
        {
            public string name;
            public float duration;
            public EventKey[] events;
        }

        [Serializable]
        public class EventKey
        {
            public float time;
            public string name;
        }

        [Serializable]
        public class SlotInfo
        {
            public string name;
            public string attachment;
        }

        public AnimationInfo[] animations;
        public SlotInfo[] slots;
        public string[] skins;

        [NonSerialized] SkeletonData data;

        public SkeletonData GetSkeletonData(bool quiet)
        {
            if (data != null) return data;
            data = new SkeletonData();
            foreach (var a in animations ?? new AnimationInfo[0])
            {
                var anim = new Animation(a.name, a.duration);
                foreach (var k in a.events ?? new EventKey[0]) anim.Events.Add(new Event(k.time, new EventData(k.name)));
                data.Animations.Add(anim);
            }
            foreach (var s in slots ?? new SlotInfo[0]) data.Slots.Add(new SlotData(s.name, s.attachment));
            foreach (var s in skins ?? new string[0]) data.Skins.Add(new Skin(s));
            return data;
        }
    }

    public class SkeletonRenderer : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;
        [NonSerialized] protected Skeleton skeleton;
        [NonSerialized] public bool valid;

        public SkeletonDataAsset SkeletonDataAsset { get { return skeletonDataAsset; } }

        public Skeleton Skeleton { get { if (!valid) Initialize(false); return skeleton; } }

        /// <summary>Builds the skeleton from the data asset (no asset: a blank skeleton); overwrite rebuilds it.</summary>
        public virtual void Initialize(bool overwrite)
        {
            if (valid && !overwrite) return;
            skeleton = new Skeleton(Data());
            valid = true;
        }

        protected SkeletonData Data()
        {
            return skeletonDataAsset != null ? skeletonDataAsset.GetSkeletonData(false) : new SkeletonData();
        }

        public virtual void Awake() { Initialize(false); }
    }

    /// <summary>
    /// Plays its AnimationState on every engine frame by Time.deltaTime times timeScale, unless paused.
    /// The starting animation (AnimationName, loop) is set on Initialize.
    /// </summary>
    public class SkeletonAnimation : SkeletonRenderer, ISkeletonAnimation
    {
        [NonSerialized] public AnimationState state;
        [SerializeField] protected string _animationName;
        public bool loop;
        public float timeScale = 1f;
        public bool paused;
        public Vector3 scale = Vector3.one;

        public AnimationState AnimationState { get { if (!valid) Initialize(false); return state; } }

        public string AnimationName
        {
            get { var e = valid ? state.GetCurrent(0) : null; return e == null ? _animationName : e.Animation.Name; }
            set { _animationName = value; if (valid) state.SetAnimation(0, value, loop); }
        }

        public override void Initialize(bool overwrite)
        {
            if (valid && !overwrite) return;
            base.Initialize(overwrite);
            state = new AnimationState(new AnimationStateData(skeleton.Data));
            if (!string.IsNullOrEmpty(_animationName)) state.SetAnimation(0, _animationName, loop);
        }

        public void Update(float deltaTime)
        {
            if (paused) return;
            AnimationState.Update(deltaTime * timeScale);
        }

        void Update() { Update(Time.deltaTime); }
    }
}
