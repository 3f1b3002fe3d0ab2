/*
 * Persistent player profile holding currencies, experience, Elo rating, skins, purchase and ad
 * flags, chest incubators and rewards, with change events raised from the property setters. It
 * links itself to the player settings node, and that settings object converts experience into a
 * level, so Level and the Experience setter need the link resolved first. Purchases go through a
 * currency check that, on shortage, raises an event and opens a money window before any setter
 * deducts.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;
using System;

public class PlayerInfoModel : DataNode, IModelLink
{
	#region Fields
	[JsonProperty]
	public string Name = "Player";

	[JsonProperty]
	protected InGameCurrency currency = new InGameCurrency();

    [JsonProperty]
    protected int crystals;

	[JsonProperty]
	protected int gold = -1;

	[JsonProperty]
    protected int experience;

    /// <summary>
    /// Not serialized; filled by SetLinkedModel when the link this model returns from GetLinks is
    /// resolved, and Level reads through it.
    /// </summary>
    protected PlayerSettingsModel settings;

	[JsonProperty]
    public string Avatar = "ui_main_avatar_sample";

    [JsonProperty]
    public int MaxScore;

    [JsonProperty]
    public int ZombieMaxScore;

    [JsonProperty]
    public int LastScoreIncrement;

	[JsonProperty]
	public string MaxScoreSkinID = "default";
	
	[JsonProperty]
	private int eloScore = 1500;

	[JsonProperty]
	private int PrevEloScore = 1500;

	[JsonProperty]
	private int bestLeagueInThisSeason;
	
	[JsonProperty]
	public bool NeverOnline = true;

    [JsonProperty]
    public int NetWinStreake;

    [JsonProperty]
    public RecordScore RecordScore;

    [JsonProperty]
    public bool TutorialCompleted;

    [JsonProperty]
    public bool AllSkinsOpenedViewShowed;

	[JsonProperty]
	protected string currentSkinID = "default";

    [JsonProperty]
    public int NumFasterClicks;

    [JsonProperty] 
    public List<int> ReceivedLeaguePrizes = new List<int>();

    [JsonProperty]
    public List<string> DoubleOpenedSkinsWithoutAd = new List<string>();

    [JsonProperty]
    public int GameRunCount;

    [JsonProperty]
    protected bool pvpSeasonPlayed;

    [JsonProperty]
    public bool StartPackBought;

	[JsonProperty]
	public bool IsAdsEnabled = true;

	[JsonProperty]
	public bool AutoSave = true;

	[JsonProperty]
	public List<EnemyTypes> PrizedBosses = new List<EnemyTypes>();

	[JsonProperty]
	public List<ChestIncubatorData> ChestIncubators = new List<ChestIncubatorData>();

	/// <summary>
	/// Defaults to NullDateTime, the fixed placeholder date declared at the end of the class.
	/// </summary>
	[JsonProperty]
	public DateTime NextWeeklyChestDate = NullDateTime;

	[JsonProperty]
	public Reward Reward = new Reward();
	#endregion

	#region Constructor
	public PlayerInfoModel() : base("PlayerInfo")
	{
	}
	#endregion

	#region Events
	public event System.Action<bool> OnGoldChanged;
	public event System.Action<bool> OnCrystalsChanged;
	public event System.Action OnNotEnoughGold;
	public event System.Action OnNotEnoughCrystals;
	public event System.Action OnBeforeSkinChanged;
	public event System.Action OnSkinChanged;
	public event System.Action OnExperienceChanged;
	public event System.Action<int> OnLevelChanged;
	public event System.Action<int, int> OnEloChanged;
	#endregion

	#region Properties
	public InGameCurrency Currency
	{
		get { return currency; }
        set { currency = value; }
	}

    /// <summary>
    /// Gold lives in the currency object; the event fires only on a real change, with true when the
    /// new value is larger.
    /// </summary>
    public int Gold
    {
        get { return currency.Currency; }
        set
        {
            if (currency.Currency != value)
            {
                int prevValue = currency.Currency;
                currency.Currency = value;

                if (OnGoldChanged != null)
                {
                    OnGoldChanged(value > prevValue);
                }
            }
        }
    }

    public int Crystals
    {
        get { return crystals; }
        set
        {
            if(crystals != value)
            {
                int prevValue = crystals;
                crystals = value;

                if (OnCrystalsChanged != null)
                {
                    OnCrystalsChanged(value > prevValue);
                }
            }
        }
    }

    /// <summary>
    /// The level is read before the change so the delta can be reported: going from level 3 to 5
    /// passes 2, and a drop passes a negative number. OnExperienceChanged fires on every change,
    /// OnLevelChanged only when the level differs.
    /// </summary>
    public int Experience
    {
        get { return experience; }
        set
        {
            if(experience != value)
            {
                int prevLevel = Level;
                experience = value;

                if (OnExperienceChanged != null)
                {
                    OnExperienceChanged();
                }

                if(Level != prevLevel)
                {
                    if (OnLevelChanged != null)
                    {
                        OnLevelChanged(Level - prevLevel);
                    }
                }
            }
        }
    }

	[JsonIgnore]
    public int Level
    {
        get { return settings.GetLevelForXP(experience); }
    }

    public PlayerSettingsModel Settings
    {
        get { return settings; }
    }

	[JsonIgnore]
	public LevelPrizesSettings LevelSettings
	{
		get { return CurrentGameState.Instance.GetModel<LevelPrizesSettings>(LevelPrizesSettings.Path); }
	}

	/// <summary>
	/// Unlike the other setters this raises OnEloChanged on every assignment, even to the same
	/// value, passing old then new before either field changes, and it keeps the old score in
	/// PrevEloScore.
	/// </summary>
	[JsonIgnore]
	public int EloScore
	{
		get { return eloScore; }
		set
		{
			if (OnEloChanged != null)
			{
				OnEloChanged(eloScore, value);
			}
			PrevEloScore = eloScore;
			eloScore = value;
		}
	}
	
	public int BestLeagueInThisSeason
	{
		get { return bestLeagueInThisSeason; }
		set { bestLeagueInThisSeason = value; }
	}

	/// <summary>
	/// Order matters: OnBeforeSkinChanged sees the old ID, then the new ID is stored, an analytics
	/// SetSkin event records it, and OnSkinChanged fires last.
	/// </summary>
	public string CurrentSkinID
	{
		get { return currentSkinID; }
		set
		{
			if(currentSkinID != value)
			{
				if (OnBeforeSkinChanged != null)
				{
					OnBeforeSkinChanged();
				}

				currentSkinID = value;

                DevToDev.CustomEventParams par = new DevToDev.CustomEventParams();
                par.AddParam("Name", currentSkinID);
                DevToDev.Analytics.CustomEvent("SetSkin", par);

                FireOnSkinChangedEvent();
			}
		}
	}

    /// <summary>
    /// Switching to true appends the regular prizes of the league for the current Elo score to
    /// Reward.prizes; switching to false only clears the flag. Setting the same value does nothing,
    /// so prizes are not added twice in a row.
    /// </summary>
    public bool PvpSeasonPlayed
    {
        get { return pvpSeasonPlayed; }
        set
        {
            if (pvpSeasonPlayed != value)
            {
                if (value)
                {
                    Reward.prizes.AddRange(PlayfabController.Instance.NetSettings.Leagues[PlayfabController.Instance.LeagueNum(EloScore)].RegularPrizeItemsList);
                }
                pvpSeasonPlayed = value;
            }
        }
    }
	#endregion

	#region Functions
    /// <summary>
    /// League index is eloScore / EloStep − StartElo / EloStep with integer division. With EloStep
    /// 100, StartElo 1500, Elo 1850 and best league 5: current league is 18 − 15 = 3, best drops to
    /// max(0, 5 − 3) = 2, and Elo falls by 100 × (3 − 2) to 1750. A current league below the
    /// lowered best leaves Elo unchanged.
    /// </summary>
    public void ResetElo()
    {
        int prevLeague = BestLeagueInThisSeason;
        int curLeague = eloScore / PlayfabController.Instance.NetSettings.EloStep - PlayfabController.Instance.NetSettings.StartElo / PlayfabController.Instance.NetSettings.EloStep;
        BestLeagueInThisSeason = Math.Max(0, BestLeagueInThisSeason - 3);
        if (curLeague >= BestLeagueInThisSeason)
            EloScore -= 100 * (curLeague - BestLeagueInThisSeason);
    }

	public void AddDoubleOpenedSkinsWithoutAd(string skinID)
	{
		if(!DoubleOpenedSkinsWithoutAd.Contains(skinID))
		{
			DoubleOpenedSkinsWithoutAd.Add(skinID);
		}
	}

	public bool IsSkinDoubleOpenedWithoutAd(string skinID)
	{
		return DoubleOpenedSkinsWithoutAd.Contains(skinID);
	}

	/// <summary>
	/// Checking has side effects: when gold is short it raises OnNotEnoughGold and opens the money
	/// window with its first flag false, passing goldFor through.
	/// </summary>
	public bool IsEnoughtGoldFor(int sum,string goldFor)
	{
        if (Gold >= sum)
        {
            return true;
        }

		if(OnNotEnoughGold != null)
		{
			OnNotEnoughGold();
		}

		InstancesManager.WindowsManager.CreateWindow(new MoneyWindowStarter(false, false, goldFor)).View.Show();

        return false;
	}

	/// <summary>
	/// Works like the gold check but opens the money window with its first flag true.
	/// </summary>
	public bool IsEnoughtCrystalsFor(int sum,string goldFor)
	{
		if(Crystals >= sum)
		{
			return true;
		}

		if(OnNotEnoughCrystals != null)
		{
			OnNotEnoughCrystals();
		}

		InstancesManager.WindowsManager.CreateWindow(new MoneyWindowStarter(true, false, goldFor)).View.Show();
		return false;
	}

    /// <summary>
    /// The model is its own link: GetLinkPath names the player settings node and SetLinkedModel
    /// receives it; a node of another type leaves settings null.
    /// </summary>
    public override List<IModelLink> GetLinks()
    {
        return new List<IModelLink>() { this };
    }

    public string GetLinkPath()
    {
        return "Settings.PlayerSettings";
    }

    public void SetLinkedModel(DataNode model)
    {
        settings = model as PlayerSettingsModel;
    }

    public int GetMaxScore(Ninja.NetMode mode = Ninja.NetMode.Standalone)
    {
        return mode == Ninja.NetMode.Standalone ? MaxScore : EloScore;
    }

    /// <summary>
    /// Returns the first incubator with that slot number, or the type's default when none has it.
    /// </summary>
    public ChestIncubatorData GetIncubatorDataBySlotNumber(int slotNumber)
    {
        return ChestIncubators.Find(e => e.SlotNumber == slotNumber);
    }

    protected override void Deserialized()
    {
        // A gold field other than -1 (or a null currency) after loading means an older save that
        // only had the gold field; it is moved into a new currency and the field is set back to -1.
        if(currency == null || gold != -1)
        {
            currency = new InGameCurrency(gold);
            gold = -1;
        }

        base.Deserialized();
    }

    public void FireOnSkinChangedEvent()
    {
        if (OnSkinChanged != null)
        {
            OnSkinChanged();
        }
    }

    /// <summary>
    /// Mathf.RoundToInt rounds halves to even, so a price of 2.5 needs 2 and 3.5 needs 4. Types
    /// other than Coins and Crystals return false without opening a window.
    /// </summary>
    public bool IsCurrencyEnoughtForItem(ProductShopModel.Item item)
    {
        int PriceInt = Mathf.RoundToInt(item.Price);
        
        switch (item.Type)
        {
            case ProductShopModel.ProductTypes.Coins:
                return IsEnoughtGoldFor(PriceInt, item.SKU);
            case ProductShopModel.ProductTypes.Crystals:
                return IsEnoughtCrystalsFor(PriceInt, item.SKU);
        }

        return false;
    }

    /// <summary>
    /// The check may open a money window on shortage; on success the deduction goes through the
    /// Gold or Crystals setter, so their change events fire with false.
    /// </summary>
    public bool PayIngameCurrencyForItem(ProductShopModel.Item item)
    {
        if (!IsCurrencyEnoughtForItem(item))
            return false;

        int PriceInt = Mathf.RoundToInt(item.Price);

        switch (item.Type)
        {
            case ProductShopModel.ProductTypes.Coins:
                Gold -= PriceInt;
                break;
            case ProductShopModel.ProductTypes.Crystals:
                Crystals -= PriceInt;
                break;
        }

        return true;
    }

    public static DateTime NullDateTime = new DateTime(2000, 1, 1, 1, 1, 1);
	
	#endregion
}
