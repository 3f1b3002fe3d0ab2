using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>Opens one window: names its prefab (Resources "Windows/&lt;group&gt;/&lt;name&gt;") and hands the view its parameters.</summary>
public interface IWindowStarter
{
    string GetGroup();

    string GetName();

    /// <summary>Runs on the new view before its Init.</summary>
    void SetupModels(ViewController viewController);
}

/// <summary>Marks a window that covers the whole screen (the game below it is not seen).</summary>
public interface ICoverScreenWindow
{
}

/// <summary>
/// A window, made by WindowsManager.CreateWindow: Init (after the starter's SetupModels), Show (open sound,
/// OnShowWindow, ShowAnimation, then OnShown raises OnWindowWasShown), and Close, which first closes the
/// windows opened with this one as their parent, then CloseSingle: close sound, HideAnimation, then OnHidden
/// raises OnHideWindow, DeInit(false) and OnWindowClosed, and destroys the window (OnWindowDestroyed) once no
/// window opened from it is open.
/// Colliders are off while the window animates. Animations use unscaled time unless ignoreTimeScale is off.
/// </summary>
public class ViewController : MonoBehaviourEx
{
    public float ShowTime = 0.2f;
    public bool ignoreTimeScale = true;
    public string OpenSoundGroup = "Sounds", OpenSound = "swipe1", CloseSoundGroup = "Sounds", CloseSound = "swipe1";
    /// <summary>Each Init after the first puts the window's objects back to the active states they had at the first.</summary>
    public bool restoreHierarchyState = true;

    public event Action<ViewController> OnShowWindow;
    public event Action<ViewController> OnWindowWasShown;
    public event Action<ViewController> OnActualSizeInit;
    public event Action<ViewController> OnHideWindow;
    public event Action<ViewController> OnWindowClosed;
    public event Action<ViewController> OnWindowDestroyed;

    internal readonly List<ViewController> children = new List<ViewController>();
    internal WindowsManager manager;
    List<KeyValuePair<GameObject, bool>> hierarchyState;
    readonly List<Behaviour> disabledColliders = new List<Behaviour>();
    readonly List<Collider> disabledColliders3D = new List<Collider>();
    bool initialized, shown, closing, hidden, sizeKnown;

    /// <summary>The window this one was opened from (null for a top window).</summary>
    public ViewController Parent { get; internal set; }

    /// <summary>The window's world position.</summary>
    public Vector3 Position
    {
        get { return transform.position; }
        set { transform.position = value; }
    }

    public bool IsClosing { get { return closing; } }

    public virtual void Init()
    {
        if (hierarchyState == null)
        {
            hierarchyState = new List<KeyValuePair<GameObject, bool>>();
            foreach (Transform t in GetComponentsInChildren<Transform>(true))
                if (t != transform)
                    hierarchyState.Add(new KeyValuePair<GameObject, bool>(t.gameObject, t.gameObject.activeSelf));
        }
        else if (restoreHierarchyState)
        {
            foreach (var s in hierarchyState)
                if (s.Key != null)
                    s.Key.SetActive(s.Value);
        }
        initialized = true;
    }

    protected virtual void DeInit(bool fromDestroy)
    {
    }

    void DeInitOnce(bool fromDestroy)
    {
        if (!initialized)
            return;
        initialized = false;
        DeInit(fromDestroy);
    }

    public virtual void Show()
    {
        if (closing)
            return;
        gameObject.SetActive(true);
        shown = true;
        if (manager != null)
            manager.OnShown(this);
        InstancesManager.AudioManager.PlaySoundInGroup(OpenSoundGroup, OpenSound);
        if (OnShowWindow != null)
            OnShowWindow(this);
        DisableColliders();
        ShowAnimation();
        if (!sizeKnown && !closing)
            StartCoroutine(WaitActualSize());
    }

    // The layout has its real size once a frame has passed.
    IEnumerator WaitActualSize()
    {
        yield return null;
        if (sizeKnown || closing)
            yield break;
        sizeKnown = true;
        if (OnActualSizeInit != null)
            OnActualSizeInit(this);
    }

    /// <summary>Plays the opening; an override must end with OnShown.</summary>
    protected virtual void ShowAnimation()
    {
        AnimateAlpha(0f, 1f, OnShown);
    }

    protected void OnShown()
    {
        if (closing)
            return;
        EnableColliders();
        if (OnWindowWasShown != null)
            OnWindowWasShown(this);
    }

    /// <summary>Closes the windows opened from this one, then this one.</summary>
    public virtual void Close()
    {
        for (int i = children.Count - 1; i >= 0; i--)
            if (i < children.Count && children[i] != null)
                children[i].Close();
        if (!closing)
            CloseSingle();
    }

    /// <summary>Closes the whole chain this window belongs to, from its first parent down.</summary>
    public void CloseAllChain()
    {
        ViewController root = this;
        while (root.Parent != null)
            root = root.Parent;
        root.Close();
    }

    /// <summary>Closes this window only.</summary>
    protected virtual void CloseSingle()
    {
        if (closing)
            return;
        closing = true;
        if (manager != null)
            manager.OnClosing(this);
        InstancesManager.AudioManager.PlaySoundInGroup(CloseSoundGroup, CloseSound);
        DisableColliders();
        if (shown && gameObject.activeInHierarchy)
            HideAnimation();
        else
            OnHidden();
    }

    /// <summary>Plays the closing; an override must end with OnHidden.</summary>
    protected virtual void HideAnimation()
    {
        AnimateAlpha(Alpha, 0f, OnHidden);
    }

    protected virtual void OnHidden()
    {
        if (hidden)
            return;
        hidden = closing = true;
        if (OnHideWindow != null)
            OnHideWindow(this);
        DeInitOnce(false);
        if (OnWindowClosed != null)
            OnWindowClosed(this);
        Forget();
        // A window that windows opened from it are still open in stays, hidden, until the last of them goes.
        if (children.Count == 0)
            Destroy(gameObject);
        else
            gameObject.SetActive(false);
    }

    /// <summary>Removes the window at once, without its closing (its children are closed).</summary>
    public void DestroyWindow()
    {
        closing = true;
        for (int i = children.Count - 1; i >= 0; i--)
            if (i < children.Count && children[i] != null)
                children[i].Close();
        Forget();
        Destroy(gameObject);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        closing = true;
        DeInitOnce(true);
        Forget();
        if (OnWindowDestroyed != null)
            OnWindowDestroyed(this);
    }

    void Forget()
    {
        ViewController parent = Parent;
        if (manager != null)
            manager.Forget(this);
        if (parent != null && parent.hidden && parent.children.Count == 0)
            Destroy(parent.gameObject);
    }

    public virtual void OnBackButton()
    {
        Close();
    }

    /// <summary>Fades the window (its panel, else its widget) over ShowTime, then calls onComplete.</summary>
    public void AnimateAlpha(float from, float to, Action onComplete)
    {
        Alpha = from;
        if (ShowTime <= 0f)
        {
            Alpha = to;
            if (onComplete != null)
                onComplete();
            return;
        }
        var tween = LeanTween.value(gameObject, a => Alpha = a, from, to, ShowTime).setIgnoreTimeScale(ignoreTimeScale);
        if (onComplete != null)
            tween.setOnComplete(onComplete);
    }

    float Alpha
    {
        get { return UIPanel != null ? UIPanel.alpha : UIWidget != null ? UIWidget.alpha : 1f; }
        set
        {
            if (UIPanel != null)
                UIPanel.alpha = value;
            else if (UIWidget != null)
                UIWidget.alpha = value;
        }
    }

    /// <summary>Re-anchors every widget and panel of the window.</summary>
    public void ResetAndUpdateAnchors()
    {
        foreach (UIRect r in GetComponentsInChildren<UIRect>(true))
            r.ResetAndUpdateAnchors();
    }

    /// <summary>Turns off the enabled colliders of the window's active objects (no taps while it animates); inactive
    /// templates keep theirs, so copies made from them during the animation can be touched.</summary>
    protected virtual void DisableColliders()
    {
        foreach (Collider c in GetComponentsInChildren<Collider>())
            if (c.enabled)
            {
                c.enabled = false;
                disabledColliders3D.Add(c);
            }
        foreach (Collider2D c in GetComponentsInChildren<Collider2D>())
            if (c.enabled)
            {
                c.enabled = false;
                disabledColliders.Add(c);
            }
    }

    /// <summary>Turns back on the colliders that DisableColliders turned off.</summary>
    protected virtual void EnableColliders()
    {
        foreach (Collider c in disabledColliders3D)
            if (c != null)
                c.enabled = true;
        foreach (Behaviour c in disabledColliders)
            if (c != null)
                c.enabled = true;
        disabledColliders3D.Clear();
        disabledColliders.Clear();
    }
}
