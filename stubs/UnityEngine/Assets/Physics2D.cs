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

        // This step's world shape: centre, half size (a circle's is its radius) and body.
        Vector2 c, h;
        Rigidbody2D body;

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
                Vector2 half = HalfSize(Scale());
                return new Bounds(transform.TransformPoint(offset), new Vector3(half.x * 2f, half.y * 2f, 0f));
            }
        }

        Vector2 Scale()
        {
            Vector3 s = transform.lossyScale;
            return new Vector2(Mathf.Abs(s.x), Mathf.Abs(s.y));
        }

        internal abstract Vector2 HalfSize(Vector2 scale);

        static bool Overlap(Collider2D a, Collider2D b)
        {
            bool ca = a is CircleCollider2D, cb = b is CircleCollider2D;
            if (ca && cb)
                return (a.c - b.c).magnitude < a.h.x + b.h.x;
            if (ca || cb)
            {
                Collider2D circle = ca ? a : b, box = ca ? b : a;
                Vector2 near = new Vector2(Mathf.Clamp(circle.c.x, box.c.x - box.h.x, box.c.x + box.h.x), Mathf.Clamp(circle.c.y, box.c.y - box.h.y, box.c.y + box.h.y));
                return (circle.c - near).magnitude < circle.h.x;
            }
            return Mathf.Abs(a.c.x - b.c.x) < a.h.x + b.h.x && Mathf.Abs(a.c.y - b.c.y) < a.h.y + b.h.y;
        }

        // One physics step: new overlaps of live pairs (either a trigger, or one with an awake Rigidbody2D) message both sides.
        static void Step()
        {
            all.RemoveAll(x => x == null);
            var live = all.FindAll(x => x.isActiveAndEnabled);
            foreach (Collider2D x in live)
            {
                x.c = x.transform.TransformPoint(x.offset);
                x.h = x.HalfSize(x.Scale());
                x.body = x.GetComponentInParent<Rigidbody2D>();
            }
            var now = new HashSet<long>();
            var enter = new List<Collider2D>();
            for (int i = 0; i < live.Count; i++)
                for (int j = i + 1; j < live.Count; j++)
                {
                    Collider2D a = live[i], b = live[j];
                    bool moving = (a.body != null && a.body.awake) || (b.body != null && b.body.awake);
                    if (a.gameObject == b.gameObject || (a.body != null && a.body == b.body) || !(a.isTrigger || b.isTrigger || moving) || !Overlap(a, b))
                        continue;
                    int ia = a.GetInstanceID(), ib = b.GetInstanceID();
                    long key = (long)System.Math.Min(ia, ib) << 32 | (uint)System.Math.Max(ia, ib);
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

        // Like Unity, disabled behaviours get the message too; a collider turned off by an earlier message of this step
        // has left the world with its contacts, so a pair with such a side gets none.
        static void Send(Collider2D to, Collider2D other)
        {
            if (to == null || other == null || !to.isActiveAndEnabled || !other.isActiveAndEnabled)
                return;
            foreach (MonoBehaviour b in to.GetComponents<MonoBehaviour>())
                if (b != null)
                    Messages.Call(b, "OnTriggerEnter2D", other);
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        internal override Vector2 HalfSize(Vector2 scale) { return new Vector2(size.x * scale.x / 2f, size.y * scale.y / 2f); }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override Vector2 HalfSize(Vector2 scale)
        {
            float r = radius * Mathf.Max(scale.x, scale.y);
            return new Vector2(r, r);
        }
    }

    public class Rigidbody2D : Component
    {
        internal bool awake = true;

        public void WakeUp() { awake = true; }
        public void Sleep() { awake = false; }
    }
}
