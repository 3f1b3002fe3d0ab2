/// <summary>
/// Window starter for the ChestPopup in the Shop group; it carries a slot index and writes it into
/// the view's slotNumber, which ChestPopupView.Init uses to find the incubator data.
/// </summary>
public class ChestPopupStarter : IWindowStarter
{
    private int slotIndex;

    public ChestPopupStarter(int slotIndex)
    {
        this.slotIndex = slotIndex;
    }

    public string GetGroup()
    {
        return "Shop";
    }

    public string GetName()
    {
        return "ChestPopup";
    }

    public void SetupModels(ViewController viewController)
    {
        (viewController as ChestPopupView).slotNumber = slotIndex;
    }
}
