/*
 * Generic base for a horizontal carousel of shop items. Subclasses supply models, InitItem and
 * GetModelPresentation, whose string is both each child GameObject's name and its lookup key. Init
 * stores the window and measures the cell width in world units. OnActualSizeInit resets the scroll
 * and listens to UICenterOnChild. From then on, OnScrollPositionChanged enlarges and lifts
 * whichever child sits within half a cell of the panel centre, and tracks its model index. Swipe
 * sounds stay muted during the initial positioning.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class ScrollShopPanel<ItemType> : MonoBehaviourEx
{
    public UIScrollView itemsScroll;
    public UIGrid scrollGrid;
    public GameObject itemTemplate;
    public float baseScale;
    public float maxScale;
    public float yFocusPos;
    public event Action OnItemCentered;

    protected List<ItemType> models;
    protected List<GameObject> items = new List<GameObject>();
    [NonSerialized]
    public ViewController wnd;

    /// <summary>
    /// -1 means nothing is focused. Read CurrentModel only when the index is at least 0, since
    /// models[-1] throws.
    /// </summary>
    protected int currentModelIndex = -1;

    public int CurrentModelIndex
    {
        get
        {
            return currentModelIndex;
        }
    }

    protected ItemType currentModel
    {
        get
        {
            return models[currentModelIndex];
        }
    }

    public ItemType CurrentModel
    {
        get
        {
            return currentModel;
        }
    }

    protected float startYPos;
    protected GameObject currentItemObj;
    public GameObject CurrentItemObj
    {
        get
        {
            return currentItemObj;
        }
    }

    private Transform lastSwipeTransform;

    protected float cellWidth;
    protected bool specificItemCall;

    public bool SwipeWithSounds = true;
    bool tempSwipeWithSounds;

    protected Transform itemForCenter;

    public virtual void Init(ViewController wnd)
    {
        // The caller's sound setting is saved so the first automatic centring makes no swipe
        // sound. It is restored in OnActualSizeInit or SoundOn.
        tempSwipeWithSounds = SwipeWithSounds;
        SwipeWithSounds = false;
        this.wnd = wnd;
        // Converts the grid's local cell width to world units so it can be compared with the world
        // positions used in OnScrollPositionChanged. For example, 200 local units at scale 0.0025
        // become 0.5.
        cellWidth = transform.TransformPoint(scrollGrid.cellWidth, 0, 0).x - transform.position.x;
        UpdateView();
    }

    protected virtual void UpdateView()
    { }

    public virtual void OnActualSizeInit()
    {
        itemsScroll.transform.localPosition = itemsScroll.transform.localPosition.X(0);
        itemsScroll.GetComponent<UIPanel>().clipOffset = Vector2.zero;
        ScrollSubscribe();
        OnScrollPositionChanged();
        // A subclass asked to open on a specific item. After a one-second delay the grid centres
        // on it, and sound returns only when that centring finishes.
        if (specificItemCall)
        {
            scrollGrid.GetComponent<UICenterOnChild>().onFinished += SoundOn;
            var centerOnChild = scrollGrid.GetComponent<UICenterOnChild>();
            var curItemObj = currentItemObj;
            LeanTween.delayedCall(() =>
            {
                // The captured object may have been destroyed during the delay. Unity's null check
                // covers that.
                if (curItemObj == null)
                    return;
                centerOnChild.CenterOn(curItemObj.transform, false);
            }, 1);
            specificItemCall = false;
        }
        else
            SwipeWithSounds = tempSwipeWithSounds;
    }

    void SoundOn()
    {
        scrollGrid.GetComponent<UICenterOnChild>().onFinished -= SoundOn;
        SwipeWithSounds = tempSwipeWithSounds;
    }

    protected void ScrollSubscribe()
    {
        scrollGrid.GetComponent<UICenterOnChild>().onFinished += OnCentered;
    }

    protected virtual void UpdateItemsImages(string currentModelID)
    {
        for (int i = 0; i < models.Count; i++)
        {
            var obj = UpdateItemImage(i);
            var presentation = GetModelPresentation(models[i], i);
            // A match sets the current index and object. Without a match, both keep their earlier
            // values.
            if (presentation == currentModelID)
            {
                currentModelIndex = i;
                currentItemObj = obj;
            }
        }
    }

    protected virtual GameObject UpdateItemImage(int numModel, int pos = -1)
    {
        var modelPresentation = GetModelPresentation(models[numModel], numModel);
        GameObject obj;
        // Reuses an existing child by name, so presentation strings must be unique in the grid.
        var findObj = scrollGrid.transform.Find(modelPresentation);
        if (findObj != null)
            obj = findObj.gameObject;
        else
        {
            obj = InstantiateItem(models[numModel], modelPresentation);
            // A new object is placed at numModel cells. When pos is given, it is placed at sibling
            // index pos and pos cells instead.
            obj.transform.localPosition = obj.transform.localPosition.X(numModel * scrollGrid.cellWidth);
            if (pos != -1)
            {
                obj.transform.SetSiblingIndex(pos);
                obj.transform.localPosition = obj.transform.localPosition.X(pos * scrollGrid.cellWidth);
            }
            items.Add(obj);
        }
        InitItem(models[numModel], obj);

        return obj;
    }

    protected virtual GameObject InstantiateItem(ItemType itemModel, string modelPresentation)
    {
        var obj = GameObject.Instantiate(itemTemplate);
        obj.SetActive(true);
        obj.transform.parent = scrollGrid.transform;
        obj.transform.localScale = Vector3.one;
        obj.transform.localPosition = Vector3.zero;
        obj.name = modelPresentation;

        var shopPanelItem = obj.GetComponent<IScrollShopPanelItem<ItemType>>();
        if (shopPanelItem != null)
        {
            shopPanelItem.GetScaleObject().transform.localScale = Vector3.one * baseScale;
            // The rest height is taken from the last instantiated item and serves as the baseline
            // for all items.
            startYPos = shopPanelItem.GetScaleObject().transform.localPosition.y;
            shopPanelItem.Init(this, itemModel);
        }
        return obj;
    }

    protected abstract void InitItem(ItemType item, GameObject go);
    protected abstract string GetModelPresentation(ItemType item, int index);

    public void DestroyItem(GameObject item)
    {
        // DestroyImmediate removes the child at once, so the Reposition call that follows already
        // excludes it. Destroy would leave it until the end of the frame.
        DestroyImmediate(item);
        scrollGrid.Reposition();
        itemsScroll.ResetPosition();
    }

    public virtual void OnScrollPositionChanged()
    {
        // Skipped while a specific-item centring is pending, so the delayed CenterOn decides the
        // focus.
        if (specificItemCall)
            return;
        List<Transform> objs = scrollGrid.GetChildList();

        bool noFocusObject = true;
        for (int i = 0, im = objs.Count; i < im; ++i)
        {
            var curObj = objs[i];
            if (!curObj.gameObject.activeInHierarchy)
                continue;
            // An item is focused when it lies within half a cell of the panel centre. With
            // cellWidth 0.5, that means within 0.25.
            float distanceToCenter = Mathf.Abs(curObj.position.x - transform.position.x);
            var shopPanelItem = curObj.gameObject.GetComponent<IScrollShopPanelItem<ItemType>>();
            if (distanceToCenter < cellWidth / 2)
            {
                if (shopPanelItem != null && !shopPanelItem.IsFocused())
                {
                    // Running tweens are cancelled first so the focus and unfocus tweens never
                    // fight over the same object.
                    LeanTween.cancel(shopPanelItem.GetScaleObject());
                    LeanTween.scale(shopPanelItem.GetScaleObject(), Vector3.one * maxScale, 0.1f);
                    LeanTween.moveLocalY(shopPanelItem.GetScaleObject(), startYPos + yFocusPos, 0.1f);
                    shopPanelItem.SetFocused();
                }
            }
            else if (shopPanelItem != null && shopPanelItem.IsFocused())
            {
                LeanTween.cancel(shopPanelItem.GetScaleObject());
                LeanTween.moveLocalY(shopPanelItem.GetScaleObject(), startYPos, 0.1f);
                LeanTween.scale(shopPanelItem.GetScaleObject(), Vector3.one * baseScale, 0.1f);
                shopPanelItem.SetUnfocused();
            }

            if (distanceToCenter < cellWidth / 2f)
            {
                // The flag stays true only when nothing is centred, which then clears the focus.
                noFocusObject = false;
                // UpdateFocus runs only when the centred child changes. No sound plays for the
                // first focus, when lastSwipeTransform is null.
                if (lastSwipeTransform != curObj)
                {
                    if (SwipeWithSounds && lastSwipeTransform != null)
                        InstancesManager.AudioManager.PlaySoundInGroup("Sounds", "swipe1");
                    UpdateFocus(curObj.gameObject);
                }
            }
        }
        if (noFocusObject)
        {
            UpdateFocus(null);
        }
    }

    protected void UpdateFocus(GameObject focusGameObject, bool withFullInit = false)
    {
        currentItemObj = focusGameObject;
        if (focusGameObject == null)
        {
            lastSwipeTransform = null;
            currentModelIndex = -1;
            InitCurrentItem(withFullInit);
            return;
        }
        // Maps the focused object back to its model by name.
        for (int i = 0; i < models.Count; i++)
        {
            if (GetModelPresentation(models[i], i) == currentItemObj.name)
            {
                currentModelIndex = i;
                break;
            }
        }
        InitCurrentItem(withFullInit);
        lastSwipeTransform = currentItemObj.transform;
    }

    void OnCentered()
    {
        // Ignores a centring whose target is not a direct child of this grid.
        if (scrollGrid.GetComponent<UICenterOnChild>().centeredObject != null && scrollGrid.GetComponent<UICenterOnChild>().centeredObject.transform.parent != scrollGrid.transform)
            return;
        OnScrollPositionChanged();
        if (OnItemCentered != null)
            OnItemCentered();
    }

    protected virtual void InitCurrentItem(bool withFullInit)
    {
    }

    public void RepositionAfterDragDrop(Transform t = null)
    {
        // Mutes swipe sounds during the drag-drop reposition and remembers the transform to
        // centre. OnGridReposition later clears the grid callback, centres on that transform, and
        // OnCenteredAfterReposition turns sounds back on once.
        SwipeWithSounds = false;
        if (t != null)
            itemForCenter = t;
        InstancesManager.AudioManager.PlaySoundInGroup("Sounds", "swipe1");
    }

    protected void OnGridReposition()
    {
        scrollGrid.onReposition = null;
        OnItemCentered += OnCenteredAfterReposition;
        scrollGrid.GetComponent<UICenterOnChild>().CenterOn(itemForCenter, false);
    }

    protected void OnCenteredAfterReposition()
    {
        OnItemCentered -= OnCenteredAfterReposition;
        SwipeWithSounds = true;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Drops all subscribers when the panel is destroyed.
        OnItemCentered = null;
    }
}
