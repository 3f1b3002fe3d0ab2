/*
 * Serializable state of one incubator slot: the chest it holds and the local time it went in, from
 * which elapsed seconds are read.
 */
using System;
using Newtonsoft.Json;

[JsonObject]
public class ChestIncubatorData
{
	[JsonProperty] public string Chest = string.Empty;
	[JsonProperty] public DateTime LastTime;

	[JsonProperty] public int SlotNumber;

	public void SetChestInIncubator(string chest)
	{
		Chest = chest;
		LastTime = DateTime.Now;
	}

	public float GetTimeSinceLast() {

		return (float)(DateTime.Now - LastTime).TotalSeconds;
	}

	public void RemoveSettings()
	{
		Chest = string.Empty;
	}

	public void MoveTime(int seconds)
	{
		// Moving LastTime back by the given seconds makes GetTimeSinceLast report that much more
		// elapsed time.
		LastTime = LastTime.AddSeconds(-seconds);
	}
}
