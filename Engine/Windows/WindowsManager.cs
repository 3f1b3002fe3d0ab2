using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Opens the windows: the prefab Resources "Windows/&lt;group&gt;/&lt;name&gt;" of the starter is instantiated
/// (named &lt;name&gt;) as the last child of the NGUI root (or of the given container), the starter's SetupModels
/// runs, then the view's Init. A window opened with a parent is closed with it. Each frame the Android back
/// key (Escape) goes to the topmost shown window's OnBackButton, and a change of the screen's orientation
/// raises OnDeviceOrientationChanged. Make a new one to start afresh (InstancesManager.WindowsManager = ...).
/// </summary>
public class WindowsManager
{
    public enum DeviceScreenOrientation { Unknown, Portrait, Landscape }

    /// <summary>The handle CreateWindow returns.</summary>
    public class Window<T> where T : ViewController
    {
        public Window(T view) { View = view; }

        public T View { get; private set; }
    }

    public static event Action OnDeviceOrientationChanged;

    readonly List<ViewController> windows = new List<ViewController>();
    readonly List<ViewController> visible = new List<ViewController>();
    UIRoot uiRoot;
    DeviceScreenOrientation lastOrientation = DeviceScreenOrientation.Unknown;

    /// <summary>The NGUI root the windows go under: the one on the GUI scene layer, else any, else a new one.</summary>
    public UIRoot UIRoot
    {
        get
        {
            if (uiRoot == null)
            {
                foreach (UIRoot r in UnityEngine.Object.FindObjectsOfType<UIRoot>())
                    if (uiRoot == null || IsOnGuiLayer(r))
                        uiRoot = r;
                if (uiRoot == null)
                    uiRoot = CreateRoot();
                if (uiRoot.GetComponent<WindowsManagerTicker>() == null)
                    uiRoot.gameObject.AddComponent<WindowsManagerTicker>();
            }
            return uiRoot;
        }
    }

    static bool IsOnGuiLayer(UIRoot r)
    {
        SceneLayer layer = r.gameObject.SceneLayer();
        return layer != null && layer.style == SceneLayer.LayerType.GUI;
    }

    // A GUI scene layer holding the root, with its camera (NGUI's UICamera) as the first child.
    static UIRoot CreateRoot()
    {
        var go = new GameObject("UIRoot");
        var camera = new GameObject("Camera");
        camera.transform.SetParent(go.transform, false);
        Camera cam = camera.AddComponent<Camera>();
        cam.orthographicSize = 1f;
        cam.depth = 10f;
        cam.clearFlags = CameraClearFlags.Depth;
        camera.AddComponent<UICamera>();
        var layer = go.AddComponent<SceneLayer>();
        layer.style = SceneLayer.LayerType.GUI;
        layer.mainCamera = cam;
        go.AddComponent<UIPanel>();
        var root = go.AddComponent<UIRoot>();
        root.manualWidth = 750;
        root.manualHeight = 1334;
        return root;
    }

    public DeviceScreenOrientation CurrentOrientation
    {
        get
        {
            if (Screen.width <= 0 || Screen.height <= 0)
                return DeviceScreenOrientation.Unknown;
            return Screen.width > Screen.height ? DeviceScreenOrientation.Landscape : DeviceScreenOrientation.Portrait;
        }
    }

    /// <summary>The open windows, oldest first (closing ones excluded).</summary>
    public List<ViewController> GetAllWindows()
    {
        Prune();
        return windows.FindAll(w => !w.IsClosing);
    }

    /// <summary>The windows shown and not closing, oldest first.</summary>
    public List<ViewController> VisibleViews
    {
        get { Prune(); return new List<ViewController>(visible); }
    }

    /// <summary>Loads the window's prefab ahead of its first opening.</summary>
    public void PreloadWindow(IWindowStarter starter)
    {
        if (LoadPrefab(starter) == null)
            Debug.LogWarning("WindowsManager: no window prefab " + PrefabPath(starter));
    }

    public Window<ViewController> CreateWindow(IWindowStarter starter, Transform container = null)
    {
        return new Window<ViewController>(Open<ViewController>(null, starter, container));
    }

    public Window<ViewController> CreateWindow(ViewController parent, IWindowStarter starter, Transform container = null)
    {
        return new Window<ViewController>(Open<ViewController>(parent, starter, container));
    }

    public Window<TView> CreateWindow<TView>(IWindowStarter starter, Transform container = null) where TView : ViewController
    {
        return new Window<TView>(Open<TView>(null, starter, container));
    }

    static string PrefabPath(IWindowStarter starter)
    {
        return "Windows/" + starter.GetGroup() + "/" + starter.GetName();
    }

    static GameObject LoadPrefab(IWindowStarter starter)
    {
        return Resources.Load<GameObject>(PrefabPath(starter));
    }

    TView Open<TView>(ViewController parent, IWindowStarter starter, Transform container) where TView : ViewController
    {
        GameObject prefab = LoadPrefab(starter);
        if (prefab == null)
            throw new InvalidOperationException("WindowsManager: no window prefab " + PrefabPath(starter));
        Transform under = container != null ? container : UIRoot.transform;
        GameObject go = UnityEngine.Object.Instantiate(prefab, under, false);
        go.name = starter.GetName();
        LayerHelper.SetLayerRecursive(go, under.gameObject.layer);
        TView view = go.GetComponent<TView>();
        if (view == null)
        {
            UnityEngine.Object.Destroy(go);
            throw new InvalidOperationException("WindowsManager: " + PrefabPath(starter) + " has no " + typeof(TView).Name);
        }
        view.manager = this;
        if (parent != null)
        {
            view.Parent = parent;
            parent.children.Add(view);
        }
        windows.Add(view);
        starter.SetupModels(view);
        view.Init();
        return view;
    }

    internal void OnShown(ViewController view)
    {
        visible.Remove(view);
        visible.Add(view);
    }

    internal void OnClosing(ViewController view)
    {
        visible.Remove(view);
    }

    internal void Forget(ViewController view)
    {
        windows.Remove(view);
        visible.Remove(view);
        if ((object)view.Parent != null)
            view.Parent.children.Remove(view);
    }

    void Prune()
    {
        windows.RemoveAll(w => w == null);
        visible.RemoveAll(w => w == null || w.IsClosing);
    }

    /// <summary>Runs once a frame (from the root's ticker).</summary>
    internal void Tick()
    {
        DeviceScreenOrientation o = CurrentOrientation;
        if (o != lastOrientation)
        {
            bool first = lastOrientation == DeviceScreenOrientation.Unknown;
            lastOrientation = o;
            if (!first && OnDeviceOrientationChanged != null)
                OnDeviceOrientationChanged();
        }
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            List<ViewController> shown = VisibleViews;
            if (shown.Count > 0)
                shown[shown.Count - 1].OnBackButton();
        }
    }
}

/// <summary>Gives WindowsManager its frame (on the NGUI root it uses).</summary>
public class WindowsManagerTicker : MonoBehaviour
{
    void Update()
    {
        WindowsManager m = InstancesManager.WindowsManager;
        if (m.UIRoot == GetComponent<UIRoot>())
            m.Tick();
    }
}
