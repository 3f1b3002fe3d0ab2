using UnityEngine;

/// <summary>
/// The framework's MonoBehaviour: virtual Awake/OnDestroy and lookups of the object's scene
/// layer, window and NGUI/tk2d components.
/// </summary>
public partial class MonoBehaviourEx : MonoBehaviour
{
    UIWidget cachedUIWidget;
    UIPanel cachedUIPanel;
    tk2dBaseSprite cachedSprite;

    protected virtual void Awake() { }

    protected virtual void OnDestroy() { }

    /// <summary>The scene layer this object lives in (looked up each time: pooled objects move).</summary>
    public SceneLayer SceneLayer { get { return gameObject.SceneLayer(); } }

    public UIWidget UIWidget { get { return cachedUIWidget != null ? cachedUIWidget : (cachedUIWidget = GetComponent<UIWidget>()); } }

    public UIPanel UIPanel { get { return cachedUIPanel != null ? cachedUIPanel : (cachedUIPanel = GetComponent<UIPanel>()); } }

    public tk2dBaseSprite Sprite { get { return cachedSprite != null ? cachedSprite : (cachedSprite = GetComponent<tk2dBaseSprite>()); } }
}
