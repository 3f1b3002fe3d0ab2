/*
 * Skill slot item settings, tied to a skin through SkinID and stored under Items.SkillSlots.
 */
using Newtonsoft.Json;

public class SkillSlotModel : ItemModel
{
    public static readonly string Path = "Items.SkillSlots";

	[JsonProperty]
	public string SkinID = string.Empty;
}
