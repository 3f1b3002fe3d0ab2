/*
 * Enemy tuning values read from Settings.EnemySettings: push-out, overlap distances, jump
 * probabilities for two enemy types, sequence length and start count. Each field is zero when the
 * JSON leaves it out.
 */
using Newtonsoft.Json;

public class EnemySettingsModel : DataNode
{
	public static string Path = "Settings.EnemySettings";

	//------------------AI + race params---------------
	[JsonProperty]
	public float EnemyPushOutDistance = 0;

	[JsonProperty]
	public float EnemyPushOutTime = 0;

	[JsonProperty]
	public float EnemyOverlapDistanceY = 0;

	[JsonProperty]
	public float EnemyOverlapDistanceX = 0;

	[JsonProperty]
	public int EnemyGenerationUnderDeathPointCount = 0;

	[JsonProperty]
	public float EnemyTypeBJumpProb = 0;

	[JsonProperty]
	public float EnemyTypeCJumpProb = 0;

	[JsonProperty]
	public int MaxEnemySequence = 0;

	[JsonProperty]
	public int EnemyStartCount = 0;
}
