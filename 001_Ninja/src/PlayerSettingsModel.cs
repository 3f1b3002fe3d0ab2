/*
 * Player tunables: XP curve coefficients, rewards, costs, ad and prompt thresholds, skill levels
 * and unlock levels. GetXPForLevel builds per-level thresholds from the quadratic A·n² + B·n + C,
 * and GetLevelForXP inverts them by scanning upward, which PlayerInfoModel uses for its Level.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

public class PlayerSettingsModel : DataNode
{
	#region Fields
	[JsonProperty]
    protected int expLevelEquation_A = 110;

	[JsonProperty]
	protected int expLevelEquation_B = -250;

	[JsonProperty]
	protected int expLevelEquation_C = 200;

    [JsonProperty]
    public int FirstFBLogReward;

    [JsonProperty]
    public int TutorialReward = 80;

	[JsonProperty]
	public float SlowStartTime;

    [JsonProperty]
    public int AdvertisingClickCost;

    [JsonProperty]
    public int ContinuePlayCost;

    [JsonProperty]
    public int OpenNewSkinCost;

    [JsonProperty]
    public int StripShowFailCount_Base = 6;

    [JsonProperty]
    public int StripShowFailCount_PeriodicBonus = 4;

	[JsonProperty]
	public int StripShowFailCount_Ad;

    [JsonProperty]
    public int StripShowFailCount_Like;

	[JsonProperty]
	public int InterstitialAdFailCount = 9;

	[JsonProperty]
	public int ContinueAfterFailMinLevel = 3;

    [JsonProperty]
    public int ComboMultiplierStep;

    [JsonProperty]
    public int GameAnalyticsScoreInterval = 25;

	[JsonProperty]
	public List<SkillLevel> SkillLevels = new List<SkillLevel>();

	[JsonProperty]
	public int PvpUnlockLvl = 10;

    [JsonProperty]
    public int MinTopScore = 100;
	#endregion

	#region Properties
	public int ExpLevelEquation_A
	{
		get { return expLevelEquation_A; }
	}

	public int ExpLevelEquation_B
	{
		get { return expLevelEquation_B; }
	}

	public int ExpLevelEquation_C
	{
		get { return expLevelEquation_C; }
	}
	#endregion

	#region Classes
	[JsonObject]
	public class SkillLevel
	{
		[JsonProperty]
		public int Points;

		[JsonProperty]
		public ItemQualityTypes Chest;
	}
	#endregion

	#region Functions
	/// <summary>
	/// Starts at 0 for level 1; each following level replaces the running value with its simple
	/// value minus the previous result. With the defaults: level 2 gives 140, level 3 gives 440 −
	/// 140 = 300.
	/// </summary>
	public int GetXPForLevel(int level)
	{
        int XP = GetXPForLevelSimple(1);

		for(int i = 2; i <= level; i++)
		{
            XP = GetXPForLevelSimple(i) - XP;
		}

		return XP;
	}	
	
	/// <summary>
	/// Level 1 is fixed at 0, where the formula alone would give 60; with the defaults level 2
	/// gives 440 − 500 + 200 = 140 and level 3 gives 990 − 750 + 200 = 440.
	/// </summary>
	public int GetXPForLevelSimple(int level)
	{		
		if(level == 1)
		{
			return 0;
		}

		return ExpLevelEquation_A * level * level + ExpLevelEquation_B * level + ExpLevelEquation_C;
	}

    public PlayerSettingsModel() : base("PlayerSettings")
    {

    }

    /// <summary>
    /// Returns the highest level whose threshold is at most XP. With the defaults and 200 XP,
    /// thresholds 0 and 140 pass and 300 for level 3 fails, so the result is 2. Any XP of 0 or more
    /// gives at least 1, negative XP gives 0, and each step recomputes the threshold from level 1.
    /// </summary>
    public int GetLevelForXP(int XP)
    {
        int lvl = 1;

        while (GetXPForLevel(lvl) <= XP)
        {
            ++lvl;
        }
        return lvl - 1;
    }
	#endregion
}
