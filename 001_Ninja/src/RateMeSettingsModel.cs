/*
 * Thresholds for asking the player to rate the app (skins opened, deaths, gifts, allowed
 * rejections) plus store review links; the Google Play link is built from the app's bundle ID.
 */
using UnityEngine;
using Newtonsoft.Json;

public class RateMeSettingsModel : DataNode
{
	#region Fields
	[JsonProperty]
	public int SkinOpened = 5;

	[JsonProperty]
	public int DeathsCount = 30;

	[JsonProperty]
	public int GiftsCount = 20;

	[JsonProperty]
	public int MaxRejects = 2;

	[JsonProperty]
	public string AppStoreReviewLink = string.Empty;
	#endregion

	#region Properties
	public string GooglePlayReviewLink
	{
		get
		{
			return "market://details?id=" + AndroidNativeAPI.getBundleID();
		}
	}
	#endregion

	#region Functions
	public RateMeSettingsModel(string name) : base(name)
	{
	}
	#endregion
}
