/*
 * Static shop data at Shop.ItemQualityColors holding colours; the array is sized to the number of
 * ItemQualityTypes values, so there is one slot per quality.
 */
using UnityEngine;
using System;
using Newtonsoft.Json;

public class ItemQualityColorsModel : DataNode
{
    [JsonProperty]
	public Color32[] Colors = new Color32[Enum.GetValues(typeof(ItemQualityTypes)).Length];

	public static readonly string Path = "Shop.ItemQualityColors";

	public ItemQualityColorsModel()
	{
	}

	public override NodeStorageType StorageType
	{
		get { return NodeStorageType.AlwaysStatic; }
	}
}
