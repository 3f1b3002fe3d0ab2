/*
 * Plain data holder for one game's score breakdown, serialized by Newtonsoft.Json. It has no
 * behaviour.
 */
using UnityEngine;
using Newtonsoft.Json;

[JsonObject]
public class RecordScore {
	public int ScoresValue;
	public int Accuracy;
	public int AccuracyValue;
	public int Combo;
	public int ComboValue;
	public int Boss;
	public int BossValue;

	public int ScoreValue;
	public int XpValue;
	public int GoldValue;
	public int XpBonusValue;

	public bool SkillDoubleCombo;
}
