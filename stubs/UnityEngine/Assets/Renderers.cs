// Stand-ins for Unity's renderers, meshes, particles, text meshes, sprites and curves (no drawing): they keep what the scripts set and read.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        public int sortingOrder;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        // Without a mesh the bounds are a unit box at the object, scaled like it.
        public virtual Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
    }

    public class MeshRenderer : Renderer
    {
        public override Bounds bounds
        {
            get
            {
                var f = GetComponent<MeshFilter>();
                if (f == null)
                    return base.bounds;
                Bounds b = f.mesh.bounds;
                return new Bounds(transform.TransformPoint(b.center), Vector3.Scale(b.size, transform.lossyScale));
            }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class LineRenderer : Renderer
    {
        public AnimationCurve widthCurve = new AnimationCurve();
    }

    public class MeshFilter : Component
    {
        [SerializeField] Mesh m_Mesh;

        // Reading mesh gives the filter a mesh if it has none.
        public Mesh mesh
        {
            get { return m_Mesh != null ? m_Mesh : (m_Mesh = new Mesh()); }
            set { m_Mesh = value; }
        }
    }

    public class Mesh : Object
    {
        public Bounds bounds = new Bounds(Vector3.zero, Vector3.one);
    }

    public class Sprite : Object
    {
    }

    // Particles are not simulated: the system only knows whether it plays.
    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void Clear() { }
    }

    public class TextMesh : Component
    {
        public string text = "";
    }

    [System.Serializable]
    public class AnimationCurve
    {
        [SerializeField] List<Vector2> keys = new List<Vector2>();

        // Keys stay in time order; a key at an existing time is refused (-1), as in Unity.
        public int AddKey(float time, float value)
        {
            int i = 0;
            while (i < keys.Count && keys[i].x < time)
                i++;
            if (i < keys.Count && keys[i].x == time)
                return -1;
            keys.Insert(i, new Vector2(time, value));
            return i;
        }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public static class ColorUtility
    {
        // "#RGB", "#RGBA", "#RRGGBB" or "#RRGGBBAA".
        public static bool TryParseHtmlString(string s, out Color color)
        {
            color = new Color(0f, 0f, 0f, 1f);
            if (string.IsNullOrEmpty(s) || s[0] != '#')
                return false;
            string h = s.Substring(1);
            if (h.Length == 3 || h.Length == 4)
            {
                string d = "";
                foreach (char c in h)
                    d += new string(c, 2);
                h = d;
            }
            if (h.Length != 6 && h.Length != 8)
                return false;
            var b = new float[] { 1f, 1f, 1f, 1f };
            for (int i = 0; i < h.Length / 2; i++)
            {
                int v;
                if (!int.TryParse(h.Substring(i * 2, 2), System.Globalization.NumberStyles.HexNumber, null, out v))
                    return false;
                b[i] = v / 255f;
            }
            color = new Color(b[0], b[1], b[2], b[3]);
            return true;
        }
    }
}
