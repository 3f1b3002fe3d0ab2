using UnityEngine;

/// <summary>
/// An item of a ScrollShopPanel: the panel scales its scale object and focuses the centred item.
/// </summary>
public interface IScrollShopPanelItem<T>
{
    GameObject GetScaleObject();
    void Init(ScrollShopPanel<T> panel, T item);
    void SetFocused();
    void SetUnfocused();
    bool IsFocused();
}
