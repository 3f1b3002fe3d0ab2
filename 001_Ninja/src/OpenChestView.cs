/*
 * Runs the chest-opening screen. Init takes the chest's items, either handed in by the caller or
 * pulled from an incubator slot, animates the chest in, and pops the first prize after one second.
 * Each later tap on the chest pops the next prize, counting prizesCountLeft down from the end of
 * Items. Once the chest is empty, it hides and PopulateGrid shows every extracted prize again in
 * the grid, sometimes with a locked slot that a video ad can unlock. GetOutDuplicates then fades
 * duplicates out and reveals the Get button, and Close grants the items, turns duplicates into
 * coins and consumes the incubator chest.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using UnityEngine;
using Spine.Unity;

public class OpenChestView : ViewController, ICoverScreenWindow
{
	
	#region Serialized
	
	public Vector3 IncubatorPosition;
	public SkeletonDataAsset ChestSkeleton;
	
	public UIGrid PrizezGrid;
	public GameObject PrizeItemTemplate;
	public GameObject ShowAdsButton;
	public GameObject GetButton;
	
	public UISpineWidget ChestWidget;
	public UISpineWidget ScrollSpineWidget;
	public UISpineWidget ChestRaysWidget;
	public UISpineWidget PrizeRaysWidget;
	
	public UILabel ChestItemCountLabel;
	public UISprite ChestItemCountIcon;
	
	
	public CurrenciesInfoWidget CurrenciesInfoWidget;
	
	#endregion
	
	#region NotSerialized
	/// <summary>
	/// Picks the opening sound in Init and is reported in every analytics event sent by this
	/// window.
	/// </summary>
	public ItemQualityTypes ChestType;
	[NonSerialized]
	public List<InventoryModel.Item> Items;
	[NonSerialized]
	public int IncubatorSlotIndex;
	
	/// <summary>
	/// Holds the prize most recently extracted. After PopulateGrid it holds the locked ad slot,
	/// which ShowAdsPrize fills.
	/// </summary>
	private OpenChestItem currentPrize;
	/// <summary>
	/// Holds every prize created in this session, in creation order, including the locked slot.
	/// PopulateGrid, GetOutDuplicates and Close all iterate over it.
	/// </summary>
	private List<OpenChestItem> prizes;
	/// <summary>
	/// Set only when a locked slot was added; its position places the ad button.
	/// </summary>
	private OpenChestItem adsPrize;
	private bool usePreparedItems;
	/// <summary>
	/// Stays -1 until Init sets it to Items.Count.
	/// </summary>
	private int prizesCountLeft = -1;
	/// <summary>
	/// Holds the id of a delayed call so that ShowAds and Close can cancel it; -1 means nothing is
	/// scheduled.
	/// </summary>
	private int tweenShowGetButton = -1;
	private string soundName;
	
	/// <summary>
	/// Reset in Init and increased for each duplicate removed; it is reported to analytics.
	/// </summary>
	private int duplicatesNum;
	#endregion
	
	#region ViewController implementation

	public override void Init ()
	{
		base.Init ();
		
		duplicatesNum = 0;
		
		// The blur is hidden while the chest is open, and RestoreBlur brings it back on close, but
		// only if it was enabled to begin with.
		if (BlurController.IsEnabled)
		{
			BlurController.HideBlur(true);
			OnWindowClosed += RestoreBlur;
		}
		
		prizes = new List<OpenChestItem>();
		
		if (Items == null)
		{
			Items = PlayerController.Instance.GetChestItemsFromIncubator(IncubatorSlotIndex);
		}
		else
		{
			usePreparedItems = true;
		}
		prizesCountLeft = Items.Count;
		
		ChestItemCountLabel.text = prizesCountLeft.ToString();
		ChestItemCountIcon.transform.localScale = Vector3.one;
		ChestItemCountIcon.gameObject.SetActive(true);
		
		// Cancels tweens left over from an earlier showing before the prize rays are reset.
		LeanTween.cancel(PrizeRaysWidget.gameObject);
		PrizeRaysWidget.transform.position = PrizeItemTemplate.transform.position;
		PrizeRaysWidget.alpha = 0;
		
		ChestWidget.skeletonDataAsset = ChestSkeleton;
		// Rebuilds the chest skeleton with this chest's asset, so the Spine state from a previous
		// chest type does not carry over.
		ChestWidget.Initialize(true);
		ChestWidget.ReInit();
		
		ChestWidget.Skeleton.SetToSetupPose();
		
		// The chest starts at the incubator at 0.7 scale and tweens to the centre at full size
		// over 0.2 s.
		ChestWidget.transform.position = IncubatorPosition;
		ChestWidget.transform.localScale = new Vector3(0.7f,0.7f,0.7f);
		
		LeanTween.scale(ChestWidget.gameObject,Vector3.one,0.2f);
		LeanTween.moveLocal(ChestWidget.gameObject,Vector3.zero,0.2f);
		
		ScrollSpineWidget.transform.localScale = Vector3.zero;
		
		ChestRaysWidget.alpha = 0;
		
		LeanTween.alphaWidget(ChestRaysWidget,1,0.2f);
		
		PrizeItemTemplate.SetActive(false);
		
		ShowAdsButton.SetActive(false);
		ShowAdsButton.GetComponent<BoxCollider>().enabled = true;
		
		GetButton.SetActive(false);
		GetButton.GetComponent<BoxCollider>().enabled = true;
		
		// An empty chest never gets the first automatic extraction, so the grid only appears after
		// the player taps the chest; it is skipped too when the player's taps emptied the chest
		// within that second.
		if (prizesCountLeft > 0)
		{
			LeanTween.delayedCall(gameObject,() => { if (prizesCountLeft > 0) ExtractPrizeFromChest(); },1);
		}
		
		CurrenciesInfoWidget.Init(this);
		
		// For a ChestType outside the three cases, soundName stays empty.
		soundName = String.Empty;
		switch (ChestType)
		{
		case ItemQualityTypes.Normal:
			soundName = "ChestCommon";
			break;
		case ItemQualityTypes.Rare:
			soundName = "ChestRare";
			break;
		case ItemQualityTypes.Legendary:
			soundName = "ChestEpic";
			break;
		}
		InstancesManager.AudioManager.PlaySoundInGroup("Sounds",soundName);
	}

	#endregion
	
	private void RestoreBlur(ViewController vc)
	{
		OnWindowClosed -= RestoreBlur;
		BlurController.ShowBlur(true);
	}
	
	#region Behaviour
	
	/// <summary>
	/// Acts only when a video ad is available. It cancels any pending or running Get button
	/// appearance so that prizes can't be taken during the ad.
	/// </summary>
	public void ShowAds()
	{
		if (InstancesManager.AdsManager.IsVideoAdsAvailable)
		{
			LeanTween.cancel(tweenShowGetButton);
			LeanTween.cancel(GetButton);
			GetButton.SetActive(false);
			
			AdsManager.OnInterstitialAdEnded += AdsManager_OnInterstitialAdEnded;
			InstancesManager.AdsManager.ShowAvailableVideoAd(true, string.Empty);
		}
	}
	
	/// <summary>
	/// Unsubscribes first so that one ad end gives one reward. The prize is revealed 5 s later
	/// whatever the result.
	/// </summary>
	void AdsManager_OnInterstitialAdEnded (bool res)
	{
		AdsManager.OnInterstitialAdEnded -= AdsManager_OnInterstitialAdEnded;
		
		LeanTween.delayedCall(gameObject,ShowAdsPrize,5);
	}
	
	/// <summary>
	/// With prepared items, the last element is removed and then appended again, so Items keeps the
	/// same order; for example [A,B,C] stays [A,B,C]. Otherwise a random Normal item is appended.
	/// The chosen item then fills the locked slot.
	/// </summary>
	void ShowAdsPrize ()
	{
		ShowAdsButton.SetActive(false);
		GetButton.SetActive(false);
			
		InventoryModel.Item newItem;
		if (usePreparedItems)
		{
			newItem = Items[Items.Count-1];
			Items.RemoveAt(Items.Count-1);
		}
		else
		{
			newItem = PlayerController.Instance.GetRandomItem(ItemQualityTypes.Normal);
		}
		
		Items.Add(newItem);
		
		// Here currentPrize is the locked slot set by AddLockedPrize, because HideChest cleared
		// the last extracted prize.
		OpenChestItem lockedPrize = currentPrize;
		lockedPrize.Image.transform.parent = lockedPrize.FadePanel.transform;
		lockedPrize.IsLocked = false;
			
		lockedPrize.Init(this,newItem,true);
		lockedPrize.CheckItemIsDuplicate();
		
		// The analytics payload carries the duplicate count, the chest type and each item name as
		// Item1 to ItemN.
		DevToDev.CustomEventParams parameters = new DevToDev.CustomEventParams();
		
		parameters.AddParam("Duplicates",duplicatesNum);
		parameters.AddParam("ChestType",ChestType.ToString());
		
		for (int i = 0; i < Items.Count ; i++)
		{
			parameters.AddParam("Item"+(i+1).ToString(),Items[i].ItemName);
		}
		
		DevToDev.Analytics.CustomEvent("Chests_AdsClick",parameters);
	}
	
	/// <summary>
	/// A tap extracts the next prize with a sound, or hides the chest once nothing is left.
	/// </summary>
	public void OnChestClick()
	{
		if (prizesCountLeft > 0)
		{
			ExtractPrizeFromChest();
			InstancesManager.AudioManager.PlaySoundInGroup("Sounds",soundName);
		}
		else
		{
			HideChest();
		}
	}
	
	/// <summary>
	/// The first extraction, when the count still equals Items.Count, fades the chest rays over 1
	/// s. After the decrement, the new prize comes from Items[prizesCountLeft], so for [A,B,C] the
	/// order is C, B, then A.
	/// </summary>
	private void ExtractPrizeFromChest()
	{
		if (prizesCountLeft == Items.Count)
		{
			LeanTween.cancel(ChestRaysWidget.gameObject);
			LeanTween.alphaWidget(ChestRaysWidget,0,1);
		}
		
		DeactivateCurrentPrize();
		
		prizesCountLeft--;
		
		ChestItemCountLabel.text = prizesCountLeft.ToString();
		
		// When the count reaches zero, the counter icon shrinks and is disabled.
		if (prizesCountLeft < 1)
		{
			LeanTween.scale(ChestItemCountIcon.gameObject,Vector3.zero,0.2f).setOnComplete(() => ChestItemCountIcon.gameObject.SetActive(false));
		}
		
		// Plays "open" once and then loops "passive", both at double speed.
		ChestWidget.AnimationState.SetAnimation(0,"open",false);
		ChestWidget.AnimationState.AddAnimation(0,"passive",true,0);
		ChestWidget.timeScale = 2;
		
		currentPrize = InstantiatePrize().GetComponent<OpenChestItem>();
		currentPrize.Init (this,Items[prizesCountLeft],false);
		
		prizes.Add(currentPrize);
	}
	
	/// <summary>
	/// Hides the chest once no prizes remain; does nothing while some are left.
	/// </summary>
	public void OnPrizeRolloutFinished()
	{
		if (prizesCountLeft <= 0)
		{
			HideChest();
		}
	}
	
	/// <summary>
	/// Clones the template under the grid at the template's position with zero scale, so callers
	/// can tween it in.
	/// </summary>
	private GameObject InstantiatePrize()
	{
		GameObject prize = Instantiate<GameObject>(PrizeItemTemplate,PrizezGrid.transform);
		
		prize.transform.localScale = Vector3.zero;
		prize.transform.position = PrizeItemTemplate.transform.position;
		prize.SetActive(true);
		
		return prize;
	}
	
	/// <summary>
	/// Does nothing if there is no current prize. Otherwise the prize is reset and hidden but stays
	/// in prizes, so PopulateGrid can show it again.
	/// </summary>
	private void DeactivateCurrentPrize()
	{
		if (currentPrize == null)
		{
			return;
		}
		
		currentPrize.Reset();
		currentPrize.gameObject.SetActive(false);
		currentPrize.transform.Reset();
		currentPrize = null;
	}
	
	/// <summary>
	/// The chest collider is disabled so that taps during the 0.15 s shrink can't re-enter.
	/// ChestHidden then restores the chest for reuse and fills the grid.
	/// </summary>
	private void HideChest()
	{
		DeactivateCurrentPrize();
		
		ScrollSpineWidget.transform.localScale = Vector3.zero;
		ChestWidget.GetComponent<BoxCollider>().enabled = false;
		
		LeanTween.scale(ChestWidget.gameObject,Vector3.zero,0.15f).setOnComplete(ChestHidden);
	}
	
	private void ChestHidden()
	{
		ChestWidget.gameObject.SetActive(false);
		ChestWidget.transform.Reset();
		ChestWidget.GetComponent<BoxCollider>().enabled = true;
		
		ChestWidget.AnimationState.SetAnimation(0,"ready",true);
		ChestWidget.timeScale = 1;
		
		PopulateGrid();
	}
	
	/// <summary>
	/// Adds a full-size locked placeholder to prizes and makes it the current prize.
	/// </summary>
	private OpenChestItem AddLockedPrize()
	{
		currentPrize = InstantiatePrize().GetComponent<OpenChestItem>();
		currentPrize.transform.parent = PrizezGrid.transform;
		currentPrize.transform.localScale = Vector3.one;
		currentPrize.ShowAsLocked();
		prizes.Add(currentPrize);
		currentPrize.gameObject.SetActive(true);
		return currentPrize;
	}
	
	/// <summary>
	/// A locked ad slot is added only when a video ad is available and the items were not prepared.
	/// Each prize pops in 0.2 s after the previous one; with 4 prizes the delays are 0, 0.2, 0.4
	/// and 0.6, so GetOutDuplicates runs at 0.8 s.
	/// </summary>
	private void PopulateGrid()
	{
		if (InstancesManager.AdsManager.IsVideoAdsAvailable && !usePreparedItems)
		{
			adsPrize = AddLockedPrize();
		}
		
		PrizezGrid.Reposition();
		PrizezGrid.GetComponent<OpenChestGrid>().RestyleGrid();
		
		float delay = 0f;
		float popTime = 0.2f;
		for (int i = 0; i < prizes.Count; i++)
		{
			if (!prizes[i].IsLocked)
			{
				// Locked slots are skipped because they hold no item yet.
				prizes[i].CheckItemIsDuplicate();
			}
			prizes[i].transform.localScale = Vector3.zero;
			prizes[i].gameObject.SetActive(true);
			LeanTween.scale(prizes[i].gameObject,Vector3.one,popTime).setDelay(delay);
			delay+=popTime;
		}
		
		LeanTween.delayedCall(delay,() => GetOutDuplicates(false));
	}
	
	/// <summary>
	/// Scans from the first prize, or only the last one when fromLastItem is true. Each duplicate
	/// hides over 1.5 s and is removed from Items; the stagger grows by 0.4 s for every unlocked
	/// prize. The Get button appears at once if there were no duplicates, otherwise after the final
	/// delay (1.2 s for three unlocked prizes). Analytics is sent next, then the ad button appears
	/// over the locked slot.
	/// </summary>
	public void GetOutDuplicates(bool fromLastItem = false)
	{
		List<InventoryModel.Item> additionalItems = new List<InventoryModel.Item>();
		
		float hideTime = 1.5f;
		
		float delay = 0;
		float delayStep = 0.4f;
		
		bool duplicate = false;
		
		
		for (int i = fromLastItem ? prizes.Count-1 : 0; i < prizes.Count; i++)
		{
			if (prizes[i].IsLocked)
			{
				continue;
			}
			
			if (prizes[i].IsDuplicate)
			{
				duplicate = true;
				prizes[i].HideDuplicate(hideTime,delay);
				Items.Remove(prizes[i].Item);
				duplicatesNum++;
			}
			delay += delayStep;
		}
		
		if (!duplicate)
		{
			ShowGetButton();
		}
		else
		{
			tweenShowGetButton = LeanTween.delayedCall(delay,ShowGetButton).uniqueId;
		}
		
		DevToDev.CustomEventParams parameters = new DevToDev.CustomEventParams();
		
		parameters.AddParam("Duplicates",duplicatesNum);
		parameters.AddParam("ChestType",ChestType.ToString());
		
		for (int i = 0; i < Items.Count ; i++)
		{
			parameters.AddParam("Item"+(i+1).ToString(),Items[i].ItemName);
		}
		
		DevToDev.Analytics.CustomEvent("Chests_AdsComplete",parameters);
		
		if (adsPrize != null)
		{
			EnableShowAdsButton(adsPrize.transform.position);
		}
	}
	
	/// <summary>
	/// Checks ad availability again, because time has passed since PopulateGrid.
	/// </summary>
	private void EnableShowAdsButton(Vector3 adPoint)
	{
		if (!InstancesManager.AdsManager.IsVideoAdsAvailable)
		{
			return;
		}
		
		ShowAdsButton.transform.position = adPoint;
		ShowAdsButton.transform.localScale = Vector3.zero;
		ShowAdsButton.SetActive(true);
		LeanTween.scale(ShowAdsButton,Vector3.one,0.5f);
	}
	
	public void ShowGetButton()
	{
		PrizeRaysWidget.TweenUIWidgetAlpha(0,0.3f);
		
		GetButton.transform.localScale = Vector3.zero;
		GetButton.SetActive(true);
		
		LeanTween.scale(GetButton, Vector3.one,0.2f);
	}
	
	/// <summary>
	/// Colliders go off first so the buttons can't fire twice, and the pending Get button call is
	/// cancelled. Duplicates become coins, unlocked non-duplicates go into the inventory, and
	/// locked slots grant nothing. When coins are shown, the real close waits 1 s, and
	/// tweenShowGetButton is reused to hold that call's id.
	/// </summary>
	public override void Close ()
	{
		GetButton.GetComponent<BoxCollider>().enabled = false;
		ShowAdsButton.GetComponent<BoxCollider>().enabled = false;
		LeanTween.cancel(tweenShowGetButton);
		LeanTween.scale(GetButton, Vector3.zero,0.1f).setOnComplete(() => GetButton.SetActive(false));
		
		currentPrize = null;
		
		// Save items from game
		bool hasDuplicate = false;
		for (int i = 0; i < prizes.Count; i++)
		{
			if (prizes[i].IsDuplicate)
			{
				hasDuplicate = true;

				CurrenciesInfoWidget.ShowCoins(prizes[i].transform, prizes[i].ShowCoins(), false);
			}
			else 
			if (!prizes[i].IsLocked)
			{
				PlayerController.Instance.Inventory.AddInventoryItem(prizes[i].Item);
			}
			prizes[i].StopAllTweens();
		}
		
		PlayerController.Instance.UseChestInIncubator(IncubatorSlotIndex);
		if (hasDuplicate)
		{
			tweenShowGetButton = LeanTween.delayedCall(1.0f, () => {
				base.Close();
			}).uniqueId;
		}
		else
		{
			base.Close();
		}
	}
	#endregion
}
