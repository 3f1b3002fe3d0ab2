/*
 * Window starter for the ChooseChestToSlotWindow in the Shop group; it carries the target slot and
 * the ChestsPanel list flags into the view's fields.
 */
using UnityEngine;

public class ChooseChestToSlotStarter : IWindowStarter
{
    private int slotIndex;

    private ChestsPanel.ShowItems showItems;

    /// <summary>
    /// With this constructor showItems keeps its default, so every flag is false.
    /// </summary>
    public ChooseChestToSlotStarter(int slotIndex)
    {
        this.slotIndex = slotIndex;
    }

    public ChooseChestToSlotStarter(int slotIndex, ChestsPanel.ShowItems showItems)
    {
        this.slotIndex = slotIndex;
        this.showItems = showItems;
    }

    public string GetGroup()
    {
        return "Shop";
    }

    public string GetName()
    {
        return "ChooseChestToSlotWindow";
    }

    public void SetupModels(ViewController viewController)
    {
        (viewController as ChooseChestToSlotView).SlotIndex = slotIndex;
        (viewController as ChooseChestToSlotView).ShowItems = showItems;
    }
}
