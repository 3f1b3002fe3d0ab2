// Stand-in for NGUI's UICamera event system and RealTime: there is no raycast; UIInputHost (the host side) names
// the touched objects and UICamera sends NGUI's messages to them by SendMessage, in NGUI's order.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
    public class MouseOrTouch
    {
        public GameObject current;   // the object under the touch
        public GameObject pressed;   // the object the touch went down on
        public GameObject dragged;   // the object being dragged
        public GameObject last;      // the object under the touch at the previous move
        public Vector2 delta;
        public Vector2 totalDelta;
        public bool dragStarted;
    }

    public static List<UICamera> list = new List<UICamera>();
    static readonly List<UICamera> all = new List<UICamera>();

    public static MouseOrTouch currentTouch;
    public static GameObject hoveredObject;
    public static bool ignoreAllEvents;
    // Where the touch is, in world space (the stand-in's substitute for the raycast hit point).
    public static Vector3 lastWorldPosition;

    public bool allowMultiTouch = true;

    public static Camera mainCamera
    {
        get
        {
            foreach (UICamera c in list)
            {
                Camera cam = c.GetComponent<Camera>();
                if (cam != null) return cam;
            }
            return null;
        }
    }

    // Input goes nowhere when the scene has UI cameras and all of them are disabled.
    public static bool acceptsInput
    {
        get
        {
            all.RemoveAll(c => c == null);
            return !ignoreAllEvents && (all.Count == 0 || list.Count > 0);
        }
    }

    void Awake() { all.Add(this); }

    void OnEnable() { list.Add(this); }

    void OnDisable() { list.Remove(this); }

    // EngineHost.Reset starts a new world: NGUI's static state goes with the old one.
    [System.Runtime.CompilerServices.ModuleInitializer]
    internal static void HookReset()
    {
        EngineHost.OnReset += () =>
        {
            list.Clear();
            all.Clear();
            currentTouch = null;
            hoveredObject = null;
            ignoreAllEvents = false;
            lastWorldPosition = Vector3.zero;
            UIDragDropItem.draggedItems.Clear();
            UIDragDropRoot.root = null;
            UIButton.current = null;
            UIEventTrigger.current = null;
            UIProgressBar.current = null;
        };
    }

    public static void Notify(GameObject go, string funcName, object obj)
    {
        if (go != null && go.activeInHierarchy)
            go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
    }
}

public static class RealTime
{
    public static float time { get { return Time.unscaledTime; } }

    public static float deltaTime { get { return Time.unscaledDeltaTime; } }
}

// The host side of NGUI input (for example/ and the tests): a tap or a drag on named objects.
public static class UIInputHost
{
    // False when NGUI's raycast could not hit the object: input off, object inactive, collider or button disabled.
    public static bool CanTouch(GameObject go)
    {
        if (go == null || !go.activeInHierarchy || !UICamera.acceptsInput) return false;
        Collider c = go.GetComponent<Collider>();
        if (c != null && !c.enabled) return false;
        Collider2D c2 = go.GetComponent<Collider2D>();
        if (c2 != null && !c2.enabled) return false;
        UIButton b = go.GetComponent<UIButton>();
        return b == null || b.isEnabled;
    }

    // Press and release on the object: OnPress(true), OnPress(false), OnClick. Returns false when ignored.
    public static bool Tap(GameObject go)
    {
        if (!CanTouch(go)) return false;
        UICamera.MouseOrTouch touch = new UICamera.MouseOrTouch { current = go, pressed = go, last = go, dragged = go };
        UICamera.currentTouch = touch;
        UICamera.hoveredObject = go;
        UICamera.lastWorldPosition = go.transform.position;
        UICamera.Notify(go, "OnPress", true);
        UICamera.Notify(touch.pressed, "OnPress", false);
        UICamera.Notify(touch.pressed, "OnClick", null);
        UICamera.currentTouch = null;
        return true;
    }

    // Press on from, move onto to and release there, with NGUI's drag messages. Returns false when ignored, or when to
    // is not active in the hierarchy once the drag has started: a player cannot touch it, so the touch ends over
    // nothing and the dragged item goes back.
    public static bool Drag(GameObject from, GameObject to)
    {
        if (!CanTouch(from)) return false;
        Vector3 start = from.transform.position, end = to != null ? to.transform.position : start;
        UICamera.MouseOrTouch touch = new UICamera.MouseOrTouch { current = from, pressed = from, last = from, dragged = from };
        UICamera.currentTouch = touch;
        UICamera.hoveredObject = from;
        UICamera.lastWorldPosition = start;
        UICamera.Notify(from, "OnPress", true);

        // First move, still over the pressed object: the drag starts (a dragged item may hand over to its clone).
        Move(touch, from, Vector3.Lerp(start, end, 0.1f), (end - start) * 0.1f, true);
        // Second move, onto the drop surface.
        bool reached = to == null || to.activeInHierarchy;
        if (reached) Move(touch, to, end, (end - start) * 0.9f, false);
        else touch.current = UICamera.hoveredObject = null;

        // Release over the surface.
        UICamera.Notify(touch.last, "OnDragOut", touch.dragged);
        UICamera.Notify(touch.dragged, "OnDragEnd", null);
        UICamera.Notify(touch.pressed, "OnPress", false);
        if (touch.dragged == touch.current) UICamera.Notify(touch.pressed, "OnClick", null);
        else UICamera.Notify(touch.current, "OnDrop", touch.dragged);
        UICamera.currentTouch = null;
        return reached;
    }

    static void Move(UICamera.MouseOrTouch touch, GameObject over, Vector3 world, Vector3 delta, bool first)
    {
        if (!first) touch.current = over;
        UICamera.hoveredObject = over;
        UICamera.lastWorldPosition = world;
        touch.delta = delta;
        touch.totalDelta += touch.delta;
        if (first)
        {
            touch.dragStarted = true;
            UICamera.Notify(touch.dragged, "OnDragStart", null);
            UICamera.Notify(touch.current, "OnDragOver", touch.dragged);
        }
        else if (touch.last != touch.current)
        {
            UICamera.Notify(touch.last, "OnDragOut", touch.dragged);
            UICamera.Notify(touch.current, "OnDragOver", touch.dragged);
        }
        UICamera.Notify(touch.dragged, "OnDrag", touch.delta);
        touch.last = touch.current;
    }
}
