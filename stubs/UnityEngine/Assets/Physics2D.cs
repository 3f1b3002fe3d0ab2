// Stand-in for Unity's 2D physics, triggers only: colliders (box, circle) whose shapes begin to overlap get OnTriggerEnter2D.
using System.Collections.Generic;

namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        static readonly List<Collider2D> all = new List<Collider2D>();
        static HashSet<long> touching = new HashSet<long>();

        public bool isTrigger;
        public Vector2 offset;

        static Collider2D()
        {
            EngineHost.PhysicsStep += Step;
            EngineHost.OnReset += () => { all.Clear(); touching.Clear(); };
        }

        protected Collider2D()
        {
            all.Add(this);
        }

        // The world box around the shape (no rotation).
        public Bounds bounds
        {
            get
            {
                Vector2 h = HalfSize();
                return new Bounds(Center(), new Vector3(h.x * 2f, h.y * 2f, 0f));
            }
        }

        internal Vector2 Center() { return transform.TransformPoint(offset); }

        internal Vector2 Scale()
        {
            Vector3 s = transform.lossyScale;
            return new Vector2(Mathf.Abs(s.x), Mathf.Abs(s.y));
        }

        internal abstract Vector2 HalfSize();

        internal virtual bool Overlaps(Collider2D o)
        {
            Vector2 a = Center(), b = o.Center(), ha = HalfSize(), hb = o.HalfSize();
            return Mathf.Abs(a.x - b.x) < ha.x + hb.x && Mathf.Abs(a.y - b.y) < ha.y + hb.y;
        }

        bool HasAwakeBody()
        {
            Rigidbody2D rb = GetComponentInParent<Rigidbody2D>();
            return rb != null && rb.awake;
        }

        // One physics step: new overlaps of live pairs (either a trigger, or one with a Rigidbody2D) message both sides.
        static void Step()
        {
            all.RemoveAll(c => c == null);
            var live = all.FindAll(c => c.isActiveAndEnabled);
            var now = new HashSet<long>();
            var enter = new List<Collider2D>();
            for (int i = 0; i < live.Count; i++)
                for (int j = i + 1; j < live.Count; j++)
                {
                    Collider2D a = live[i], b = live[j];
                    if (a.gameObject == b.gameObject || !(a.isTrigger || b.isTrigger || a.HasAwakeBody() || b.HasAwakeBody()))
                        continue;
                    bool hit = a is CircleCollider2D ? a.Overlaps(b) : b.Overlaps(a);
                    if (!hit)
                        continue;
                    long key = (long)System.Math.Min(a.GetInstanceID(), b.GetInstanceID()) << 32 | (uint)System.Math.Max(a.GetInstanceID(), b.GetInstanceID());
                    now.Add(key);
                    if (!touching.Contains(key))
                    {
                        enter.Add(a);
                        enter.Add(b);
                    }
                }
            touching = now;
            for (int i = 0; i < enter.Count; i += 2)
            {
                Send(enter[i], enter[i + 1]);
                Send(enter[i + 1], enter[i]);
            }
        }

        // Like Unity, disabled behaviours get the message too.
        static void Send(Collider2D to, Collider2D other)
        {
            if (to == null)
                return;
            foreach (MonoBehaviour b in to.GetComponents<MonoBehaviour>())
                if (b != null)
                    Messages.Call(b, "OnTriggerEnter2D", other);
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        internal override Vector2 HalfSize()
        {
            Vector2 s = Scale();
            return new Vector2(size.x * s.x / 2f, size.y * s.y / 2f);
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal float WorldRadius()
        {
            Vector2 s = Scale();
            return radius * Mathf.Max(s.x, s.y);
        }

        internal override Vector2 HalfSize() { return new Vector2(WorldRadius(), WorldRadius()); }

        internal override bool Overlaps(Collider2D o)
        {
            Vector2 c = Center();
            float r = WorldRadius();
            var circle = o as CircleCollider2D;
            if (circle != null)
                return (c - circle.Center()).magnitude < r + circle.WorldRadius();
            // Circle against a box: the box's nearest point to the centre.
            Vector2 b = o.Center(), h = o.HalfSize();
            Vector2 near = new Vector2(Mathf.Clamp(c.x, b.x - h.x, b.x + h.x), Mathf.Clamp(c.y, b.y - h.y, b.y + h.y));
            return (c - near).magnitude < r;
        }
    }

    public class Rigidbody2D : Component
    {
        internal bool awake = true;

        public void WakeUp() { awake = true; }
        public void Sleep() { awake = false; }
    }
}
