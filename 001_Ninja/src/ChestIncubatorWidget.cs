/*
 * Shows one chest-incubator slot and routes taps on it. UpdateView reads the slot's incubator data
 * and inventory item, then picks one of four display states: no incubator, empty slot, chest
 * counting down, or chest ready. While a chest is counting down, UpdateTimer is attached to the
 * per-frame InstancesManager.OnUpdate event. It detaches itself once the chest is ready, and
 * OnDestroy also detaches it. OnIncubatorClick refreshes the state, logs an analytics event, and
 * opens the window that matches the state. Closing that window triggers UpdateView again.
 */
using UnityEngine;
using System;
using Spine.Unity;

/// <summary>
/// States are recalculated on every UpdateView; None is only the value before the first update.
/// </summary>
public class ChestIncubatorWidget : MonoBehaviourEx
{
	public enum States
	{
		None,
		NotReadyChest,
		ReadyChest,
		NoChest,
		NoIncubator,
	}

	public SkeletonDataAsset simpleChestDataAsset;
	public SkeletonDataAsset rareChestDataAsset;
	public SkeletonDataAsset legendaryChestDataAsset;

	public UISprite NoChestImage;

	public UISpineWidget ChestSpineWidget;

	public GameObject timeRoot;
	public UILabel timeLabel;
	public GameObject timeIcon;
	public UITable timeTable;

	public GameObject emptyRoot;
	public UILabel countLabel;

	public GameObject addSlotRoot;

	public event Action<InventoryModel.Item> OnChestReady;

	public UIEventTrigger EventTrigger;
	public GameObject BordersForArrow;
	/// <summary>
	/// Slot index from the caller; analytics reports it as slotNumber + 1.
	/// </summary>
	int slotNumber;
	ChestIncubatorModel incubatorModel;
	ChestIncubatorData data;
	InventoryModel.Item incubator;
	public ChestSettingsModel chest;

	States state;
	public States CurState
	{
		get
		{
			return state;
		}
	}

	/// <summary>
	/// Init must be called before any other member, because UpdateView needs both the slot number
	/// and the model.
	/// </summary>
	public void Init(int slotNumber, ChestIncubatorModel incubatorModel)
	{
		this.slotNumber = slotNumber;
		this.incubatorModel = incubatorModel;
		UpdateView();
	}

	public void UpdateView()
	{
		// Both lookups are redone on every refresh so the view follows inventory and player-data
		// changes.
		data = PlayerController.Instance.PlayerInfo.GetIncubatorDataBySlotNumber(slotNumber);
		incubator = PlayerController.Instance.Inventory.GetIncubatorItemByModel(incubatorModel);
		NoChestImage.gameObject.SetActive(true);
		ChestSpineWidget.gameObject.SetActive(false);
		if (data == null || data.Chest == string.Empty)
		{
			timeRoot.SetActive(false);
			InstancesManager.OnUpdate -= UpdateTimer;
			// && binds tighter than ||: no incubator item at all, or a zero count on a non-endless
			// model, means the slot must be bought. An endless model with zero count shows as an
			// empty slot.
			if (incubator == null || incubator.Count == 0 && !incubatorModel.Endless)
			{
				emptyRoot.SetActive(false);
				addSlotRoot.SetActive(true);
				NoChestImage.spriteName = "ui_main_slot_add";
				state = States.NoIncubator;
			}
			else
			{
				// Here incubator is non-null, because a null item takes the branch above. The
				// count badge is hidden for endless incubators.
				emptyRoot.SetActive(!incubatorModel.Endless);
				countLabel.text = incubator.Count.ToString();
				addSlotRoot.SetActive(false);

				NoChestImage.spriteName = "ui_main_slot_avaliable_empty";
				state = States.NoChest;
			}
		}
		else
		{
			UpdateChest();
		}

		if (state == States.ReadyChest)
		{
			InstancesManager.OnUpdate -= UpdateView;
		}

		NoChestImage.MakePixelPerfect();
	}

	/// <summary>
	/// Called only when the slot holds a chest name. The chest model is looked up by that name, and
	/// its quality picks the Spine asset.
	/// </summary>
	void UpdateChest()
	{
		emptyRoot.SetActive(false);
		addSlotRoot.SetActive(false);
		timeRoot.SetActive(true);
		chest = CurrentGameState.Instance.GetModel<ChestSettingsModel>(data.Chest);
		ItemQualityTypes type = chest.QualityType;
		NoChestImage.gameObject.SetActive(false);
		ChestSpineWidget.gameObject.SetActive(true);
		ChestPanelItem.InitSpineWidget(ChestSpineWidget, chest, simpleChestDataAsset, rareChestDataAsset, legendaryChestDataAsset);

		// UpdateTimer sets state, so the time icon below reflects the state just computed.
		UpdateTimer();
		timeIcon.SetActive(state != States.ReadyChest);
	}

	/// <summary>
	/// When the remaining time is zero, the ready label and the looping "ready" animation are
	/// applied and OnChestReady is raised. This happens on every call in that state, including each
	/// later UpdateView. Otherwise the label and table are rebuilt only when the text changes.
	/// </summary>
	void UpdateTimer()
	{
		float remainingTime = GetHoursForReady(chest, data);
		if (remainingTime <= 0)
		{
			timeLabel.text = LocalizationManager.GetLocalizedString("ID_Text_Chests_Ready", true);
			timeIcon.SetActive(false);
			timeTable.Reposition();
			ChestSpineWidget.Skeleton.SetToSetupPose();
			ChestSpineWidget.AnimationState.SetAnimation(0, "ready", true);
			if (OnChestReady != null)
			{
				OnChestReady(incubator);
			}
		}
		else
		{
			timeIcon.SetActive(true);
			string str = GetTimeString(remainingTime);
			if (timeLabel.text != str)
			{
				timeLabel.text = str;
				timeTable.Reposition();
			}
		}

		States newState = remainingTime <= 0 ? States.ReadyChest : States.NotReadyChest;
		// Removing before adding keeps at most one per-frame subscription. Once ready, the handler
		// stays removed, so the countdown stops polling.
		if (newState != state)
		{
			InstancesManager.OnUpdate -= UpdateTimer;
			if (newState == States.NotReadyChest)
			{
				InstancesManager.OnUpdate += UpdateTimer;
			}
		}

		state = newState;
	}

	/// <summary>
	/// Converts Hours to seconds, subtracts GetTimeSinceLast in those units, returns hours, and
	/// clamps at zero. For example, Hours 4 and 5400 elapsed give (14400 − 5400) / 3600 = 2.5.
	/// </summary>
	public static float GetHoursForReady(ChestSettingsModel item, ChestIncubatorData data)
	{
		float remainingTime = (item.Hours * 3600 - data.GetTimeSinceLast()) / 3600;
		return Mathf.Max(remainingTime, 0);
	}

	public void OnIncubatorClick()
	{
		// Refreshes first so the switch acts on the current state rather than a stale one.
		UpdateView();
		int inUsedOnSlot = PlayerController.Instance.Inventory.GetIncubatorCountBySlot(slotNumber);
		var anySlotItem = PlayerController.Instance.Inventory.ChestSlotAny;
		bool inStock = anySlotItem != null && anySlotItem.Count > 0;
		int stockCount = PlayerController.Instance.Inventory.Chests.Count;
		ViewController wnd = null;
		var chestData = PlayerController.Instance.PlayerInfo.GetIncubatorDataBySlotNumber(slotNumber);
		ChestSettingsModel chestModel = null;
		if (chestData != null)
		{
			chestModel = CurrentGameState.Instance.GetModel<ChestSettingsModel>(chestData.Chest);
		}
		switch (state)
		{
			case States.NotReadyChest:
				var e = new DevToDev.CustomEventParams();
				
				// Progress is remaining hours divided by total hours, so it falls from 1 toward 0.
				e.AddParam("Progress", GetHoursForReady(chestModel, chestData)/chestModel.Hours);
				e.AddParam("Slot", slotNumber+1);
				e.AddParam("Chest", chestModel.QualityType.ToString());
				DevToDev.Analytics.CustomEvent("Chests_Progress", e);
				
				wnd = InstancesManager.WindowsManager.CreateWindow(new ChestPopupStarter(slotNumber)).View;
				break;
			case States.ReadyChest:
				ChestSpineWidget.gameObject.SetActive(false);
				timeRoot.gameObject.SetActive(false);
				e = new DevToDev.CustomEventParams();
				e.AddParam("Slot", slotNumber + 1);
				e.AddParam("Chest", chestModel.QualityType.ToString());
				DevToDev.Analytics.CustomEvent("Chests_Finish", e);
				wnd = InstancesManager.WindowsManager.CreateWindow(
						new OpenChestStarter(slotNumber, transform.position,
							ChestSpineWidget.skeletonDataAsset, chestModel.QualityType, null)).View;
				break;
			case States.NoIncubator:
				if (inStock)
				{
					wnd = InstancesManager.WindowsManager.CreateWindow(
							new ChooseChestToSlotStarter(slotNumber,
								new ChestsPanel.ShowItems(true, false, false, false)))
							.View;
				}
				else
				{
					e = new DevToDev.CustomEventParams();
					e.AddParam("Slot", slotNumber+1);
					e.AddParam("Coins", PlayerController.Instance.PlayerInfo.Gold);
					e.AddParam("Platinum", PlayerController.Instance.PlayerInfo.Crystals);
					DevToDev.Analytics.CustomEvent("Chests_AddSlot", e);
					wnd = InstancesManager.WindowsManager.CreateWindow(
							new ShopWindowStarter(ShopPanel.CategoryIDs.ChestSlots,
								ShopPanel.FocusOnItem.Second, ShopPanel.CloseCondition.SameCategoryBought, slotNumber))
							.View;
				}
				break;
			// Counts inventory chests by quality for the event; other qualities are ignored.
			case States.NoChest:
				int normalChests = 0;
				int rareChests = 0;
				int legendaryChests = 0;
				var chests = PlayerController.Instance.Inventory.Chests;
				for (int i = 0; i < chests.Count; i++)
				{
					switch (chests[i].Model.QualityType)
					{
						case ItemQualityTypes.Normal:
							normalChests += 1;
							break;
						case ItemQualityTypes.Rare:
							rareChests += 1;
							break;
						case ItemQualityTypes.Legendary:
							legendaryChests += 1;
							break;
					}
				}
				e = new DevToDev.CustomEventParams();
				e.AddParam("NormalChests", normalChests);
				e.AddParam("RareChests", rareChests);
				e.AddParam("LegendaryChests", legendaryChests);
				e.AddParam("Slot", slotNumber+1);
				if (stockCount == 0)
				{
					e.AddParam("InStock0", slotNumber);
				}
				DevToDev.Analytics.CustomEvent("Chests_Inventory", e);
				// Slot 0 ignores the any-slot stock. It goes to chest selection only if chests are
				// held, and otherwise to the shop. Other slots also accept the any-slot item.
				if (slotNumber > 0)
				{
					if (stockCount <= 0 && !inStock)
					{
						wnd = InstancesManager.WindowsManager.CreateWindow(new ShopWindowStarter(ShopPanel.CategoryIDs.Chests,
								ShopPanel.FocusOnItem.WithPremiumCoins, ShopPanel.CloseCondition.SameCategoryBought, slotNumber)).View;
					}
					else
					{
						wnd = InstancesManager.WindowsManager.CreateWindow(
								new ChooseChestToSlotStarter(slotNumber,
									new ChestsPanel.ShowItems(inStock, stockCount > 0, stockCount <= 0, false)))
								.View;
					}
				}
				else if (stockCount > 0)
				{
					wnd = InstancesManager.WindowsManager.CreateWindow(
							new ChooseChestToSlotStarter(slotNumber, new ChestsPanel.ShowItems(false, true, false, false)))
							.View;
				}
				else
				{
					wnd = InstancesManager.WindowsManager.CreateWindow(new ShopWindowStarter(ShopPanel.CategoryIDs.Chests,
							ShopPanel.FocusOnItem.WithPremiumCoins, ShopPanel.CloseCondition.SameCategoryBought, slotNumber)).View;
				}
				break;
		}
		// Each opened window re-runs UpdateView on close through Wnd_OnWindowClosed, which
		// unsubscribes itself.
		if (wnd != null)
		{
			wnd.OnWindowClosed += Wnd_OnWindowClosed;
			wnd.Show();
		}
	}

	public void OnTimeCheatClick()
	{
	}

	void Wnd_OnWindowClosed(ViewController wnd)
	{
		wnd.OnWindowClosed -= Wnd_OnWindowClosed;
		UpdateView();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		InstancesManager.OnUpdate -= UpdateTimer;
	}

	/// <summary>
	/// For an hour or more, shows hours and rounded-up minutes: 2.5 gives 2H 30M. A minute rounding
	/// up to 60 carries over, so 1.999 gives 2H. Below an hour, shows minutes and rounded-up
	/// seconds. A carry reaching 60 minutes is re-rendered as GetTimeString(1).
	/// </summary>
	public static string GetTimeString(float remainingTime)
	{
		string str = string.Empty;
		if (remainingTime >= 1)
		{
			int hours = (int)Math.Floor(remainingTime);
			int minutes = (int)Math.Ceiling((remainingTime - hours) * 60);
			if (minutes == 60)
			{
				hours += 1;
				minutes = 0;
			}
			str += hours + (LocalizationManager.GetLocalizedString("ID_Text_H", true));
			if (minutes != 0)
			{
				str += (" " + minutes + LocalizationManager.GetLocalizedString("ID_Text_M", true));
			}
		}
		else
		{
			var minutes = (int)Math.Floor(remainingTime * 60);
			var seconds = (int)Math.Ceiling((remainingTime - (minutes * 1f / 60)) * 60 * 60);
			if (seconds == 60)
			{
				minutes += 1;
				seconds = 0;
			}
			if (minutes == 60)
			{
				return GetTimeString(1);
			}
			str += minutes + LocalizationManager.GetLocalizedString("ID_Text_M", true);
			if (seconds != 0)
			{
				str += (" " + seconds + LocalizationManager.GetLocalizedString("ID_Text_S", true));
			}
		}
		return str;
	}
}
