// Stand-in for Unity's Camera (no rendering): keeps its settings and maps screen, viewport and world points orthographically.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour
    {
        static readonly List<Camera> all = new List<Camera>();

        public float orthographicSize = 5f;
        public bool orthographic = true;
        public Rect rect = new Rect(0f, 0f, 1f, 1f);
        public float depth;
        public float farClipPlane = 1000f;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public int cullingMask = -1;
        public RenderTexture targetTexture;

        public Camera()
        {
            all.Add(this);
        }

        // Cameras of the scene that are enabled on active objects, lowest depth first.
        public static Camera[] allCameras
        {
            get
            {
                all.RemoveAll(c => c == null);
                var list = all.FindAll(c => c.isActiveAndEnabled);
                list.Sort((a, b) => a.depth.CompareTo(b.depth));
                return list.ToArray();
            }
        }

        public static Camera main
        {
            get
            {
                foreach (var c in allCameras)
                    if (c.gameObject.tag == "MainCamera")
                        return c;
                return null;
            }
        }

        public Rect pixelRect
        {
            get
            {
                float w = targetTexture != null ? targetTexture.width : Screen.width, h = targetTexture != null ? targetTexture.height : Screen.height;
                return new Rect(rect.x * w, rect.y * h, rect.width * w, rect.height * h);
            }
        }

        public int pixelWidth { get { return Mathf.RoundToInt(pixelRect.width); } }
        public int pixelHeight { get { return Mathf.RoundToInt(pixelRect.height); } }
        /// <summary>
        /// In Unity, aspect is a public property that can be set. Here it is private and always
        /// taken from the pixel size.
        /// </summary>
        float aspect { get { return pixelHeight == 0 ? 1f : (float)pixelWidth / pixelHeight; } }

        // Viewport (0..1 over the camera's rect, z = distance) to world, ignoring the camera's rotation.
        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            Vector3 p = transform.position;
            // A camera whose orthographic is false is mapped this same orthographic way, unlike
            // Unity, which uses a perspective projection for it.
            return new Vector3(p.x + (v.x * 2f - 1f) * orthographicSize * aspect, p.y + (v.y * 2f - 1f) * orthographicSize, p.z + v.z);
        }

        Vector3 WorldToViewport(Vector3 w)
        {
            Vector3 p = transform.position;
            // A zero orthographic size counts as 1 here, so the divisions cannot be by zero.
            float s = orthographicSize == 0f ? 1f : orthographicSize;
            return new Vector3(((w.x - p.x) / (s * aspect) + 1f) / 2f, ((w.y - p.y) / s + 1f) / 2f, w.z - p.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            Rect r = pixelRect;
            return ViewportToWorldPoint(new Vector3(r.width == 0f ? 0f : (s.x - r.x) / r.width, r.height == 0f ? 0f : (s.y - r.y) / r.height, s.z));
        }

        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            Rect r = pixelRect;
            Vector3 v = WorldToViewport(w);
            return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z);
        }
    }
}
