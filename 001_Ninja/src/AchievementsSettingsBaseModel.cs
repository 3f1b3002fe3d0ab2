/*
 * Holds JSON-configured achievement settings and lazily builds the runtime data attached to each
 * settings node. GetData looks for an AchieveBaseData under AchieveBaseData.AchieveDataPath and,
 * if none is attached, asks the subclass's MakeData to build one. Whenever that data's Settings is
 * still unset, it calls Init with these settings. The counter subclass supplies
 * AchieveCounterData. The zombie and hero subclasses add extra fields, a name builder or an extra
 * enabling condition.
 */
using Newtonsoft.Json;
using System.Collections.Generic;


public abstract class AchievementsSettingsBaseModel : DataNode
{
	[JsonObject]
	public class AchieveStarSettingsItem : System.ICloneable
	{
		public int AchieveValue;

		public object Clone()
		{
			var item = new AchieveStarSettingsItem();

			item.AchieveValue = AchieveValue;

			return item;
		}
	}
	
	[JsonProperty]
	public AchievementTypes	Type;

	[JsonProperty]
	public bool IsCrystals;

	[JsonProperty]
	public List<AchieveStarSettingsItem> AchieveStars = new List<AchieveStarSettingsItem>();

	[JsonProperty]
	public bool Enabled = true;

	[JsonProperty]
	public bool Daily = true;

	[JsonProperty]
	public int MinAchieveReward = 10;

	[JsonProperty]
	public int MaxAchieveReward = 20;

	[JsonIgnore]
	public virtual string DescriptionID { get { return "ID_Text_Achievements." + Type.ToString() + ".Description"; } }

	public AchieveBaseData GetData()
	{
		if (GetDynamicModelData<AchieveBaseData>(AchieveBaseData.AchieveDataPath) == null)
		{
			var data = MakeData(Type);
			AddDynamicModel(AchieveBaseData.AchieveDataPath, data);
		}

		var result = AttachedDynamicData[AchieveBaseData.AchieveDataPath] as AchieveBaseData;
		// Init also runs for data attached earlier that was never bound to a settings node, so the
		// returned data always points at settings.
		if (result.Settings == null)
			result.Init(this);

		return result;
	}

	protected abstract AchieveBaseData MakeData(AchievementTypes type);

	public virtual string GetAchieveDescription() { return GetDescription(); }

	protected string GetDescription(params object [] parameters)
	{
		return LocalizationManager.GetLocalizedString(DescriptionID);
	}

	public virtual bool IsEnabled() { return Enabled; }
}

public class AchievementsSettingsCounterModel : AchievementsSettingsBaseModel
{
	protected override AchieveBaseData MakeData(AchievementTypes type)
	{
		return new AchieveCounterData(type);
	}
}

public class AchievementsSettingsZombieCounterModel : AchievementsSettingsCounterModel
{
	[JsonProperty]
	public EnemyTypes ZombieType;
	[JsonProperty]
	public bool IsGold;

	public static string GetName(AchievementTypes type, EnemyTypes zombieType, bool isGold)
	{
		// For example, isGold true gives "<Type>_Gold_<ZombieType>", while false gives
		// "<Type>_<ZombieType>" with no gold part.
		return string.Format("{0}{1}_{2}", type.ToString(), isGold ? "_Gold" : string.Empty, zombieType.ToString());
	}
}

public class AchievementsSettingsUnlockHeroModel : AchievementsSettingsCounterModel
{
	/// <summary>
	/// Turns off once the player owns at least as many skins as there are models under
	/// SkinModel.Path. Only counts are compared, not which skins are owned.
	/// </summary>
	public override bool IsEnabled()
	{
		if(!base.IsEnabled())
			return false;

		var skinModels = CurrentGameState.Instance.GetAllModelsInGroup<SkinModel>(SkinModel.Path);
		var allSkinsOwned = PlayerController.Instance.Inventory.Skins.Count >= skinModels.Count;

		return !allSkinsOwned;
	}
}
