/*
 * Base for components that load a skin prefab from Resources and rebuild when its name changes.
 * Init runs once, from Start or from an earlier explicit call. It subscribes to background
 * changes, player skin changes or both, and applies the current value at once. OnDestroy removes
 * those subscriptions.
 */
using UnityEngine;

public abstract class Skiner : MonoBehaviourEx
{
    public string PathGroup;

    public bool changeOnChangeBackground;
    public bool changeOnChangePlayerInfoSkin;

    protected string pathElement;

    protected abstract string Path { get; }

    public string PathElement
    {
        get { return pathElement; }
        set
        {
            // Only a different value triggers OnPathChanged.
            if (pathElement != value)
            {
                pathElement = value;
                OnPathChanged();
            }
        }
    }

    void Start()
    {
        Init();
    }

    protected bool isInited = false;

    /// <summary>
    /// The isInited guard lets other code call Init before Start without creating double
    /// subscriptions.
    /// </summary>
    public void Init()
    {
        if (isInited)
            return;

        isInited = true;

        if (changeOnChangeBackground)
        {
            SceneLayerHelper.GameController(this.SceneLayer).OnChangeBackground += OnChangeBackground;
            SceneLayerHelper.GameController(this.SceneLayer).OnChangeBackgroundColor += OnChangeBackgroundColor;

            OnChangeBackground(CurrentGameState.Instance.GetModel<SkinsSettingsModel>("Settings.SkinsSettings").CurrentBackgroundPrefab);
        }

        if (changeOnChangePlayerInfoSkin)
        {
            PlayerController.Instance.PlayerInfo.OnSkinChanged += OnSkinChanged;

            OnSkinChanged();
        }
    }

    void OnChangeBackground(SkinsSettingsModel.BackgroundSkin skin)
    {
        // The direct OnPathChanged call rebuilds the skin even when the name is unchanged, which
        // the setter alone would skip.
        PathElement = skin.PrefabName;
        OnPathChanged();
    }

    protected virtual void OnChangeBackgroundColor()
    {
    }

    protected void OnSkinChanged()
    {
        PathElement = PlayerController.Instance.PlayerInfo.CurrentSkinID;
        OnPathChanged();
    }

    public GameObject GetPrefab()
    {
        // Loads from Resources at PathGroup/Path, for example "Backgrounds/Forest". A missing or
        // non-GameObject asset gives null.
        return Resources.Load(PathGroup + "/" + Path) as GameObject;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        
        // The game controller may already be gone at teardown, so background handlers are removed
        // only when it is still present.
        if (changeOnChangeBackground && SceneLayerHelper.GameController(this.SceneLayer) != null)
        {
            SceneLayerHelper.GameController(this.SceneLayer).OnChangeBackground -= OnChangeBackground;
            SceneLayerHelper.GameController(this.SceneLayer).OnChangeBackgroundColor -= OnChangeBackgroundColor;
        }

        if (changeOnChangePlayerInfoSkin)
        {
            PlayerController.Instance.PlayerInfo.OnSkinChanged -= OnSkinChanged;
        }
    }

    protected abstract void OnPathChanged();
}
