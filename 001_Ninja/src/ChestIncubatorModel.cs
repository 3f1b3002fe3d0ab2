/*
 * Chest incubator item settings; InventoryModel.FindMostEmptyChestIncubatorModel skips models
 * whose UseMostEmptySlot flag is set.
 */
using Newtonsoft.Json;

public class ChestIncubatorModel : ItemModel
{
    public static readonly string Path = "Items.ChestIncubator";

	[JsonProperty] public int SlotNumber;
	[JsonProperty] public bool UseMostEmptySlot;
	[JsonProperty] public bool Endless;
}
