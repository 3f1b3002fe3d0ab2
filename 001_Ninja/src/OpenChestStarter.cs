/*
 * Carries the arguments for opening the chest window: GetGroup and GetName name the window to
 * open, and SetupModels copies the stored incubator slot, start position, chest skeleton, chest
 * type and items onto the OpenChestView it receives.
 */
using UnityEngine;
using System.Collections.Generic;
using Spine.Unity;

public class OpenChestStarter : IWindowStarter
{
	int incubatorIndex;
	SkeletonDataAsset chestWidget;

	Vector3 fromPosition;

	List<InventoryModel.Item> items;
	ItemQualityTypes chestType;

	/// <summary>
	/// This form leaves the skeleton and items null and the chest type at its default.
	/// </summary>
	public OpenChestStarter(int incubatorIndex)
	{
		this.incubatorIndex = incubatorIndex;
		fromPosition = Vector3.zero;
	}

	public OpenChestStarter(int incubatorIndex, Vector3 fromPosition, SkeletonDataAsset chestWidget, ItemQualityTypes chestType, List<InventoryModel.Item> items = null)
	{
		this.incubatorIndex = incubatorIndex;
		this.chestWidget = chestWidget;
		this.fromPosition = fromPosition;
		this.items = items;
		this.chestType = chestType;
	}

	public string GetGroup()
	{
		return "Shop";
	}

	public string GetName()
	{
		return "OpenChestWindow";
	}

	public void SetupModels(ViewController viewController)
	{
		OpenChestView view = viewController as OpenChestView;
		view.IncubatorSlotIndex = incubatorIndex;
		view.IncubatorPosition = fromPosition;
		view.ChestSkeleton = chestWidget;
		view.Items = items;
		view.ChestType = chestType;
	}
}
