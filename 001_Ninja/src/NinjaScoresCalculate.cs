/*
 * Keeps the running score and combo. Each hit raises the combo and adds points multiplied by it,
 * and a miss resets it. Combo changes feed achievements, quests and OnComboChanged. EndGame stores
 * a higher score as the player's maximum and reports it.
 */
using UnityEngine;
using System;
using Ninja;

public class NinjaScoresCalculate : ScoreCalculate {
	public event Action OnComboChanged;

	protected int comboSum;
	protected int combo;

	public NinjaScoresCalculate() {
		Combo = 0;
	}

	public int ComboSum { get { return comboSum; } }

	public virtual int Combo {
		get { return combo; }
		set {
			if (value != combo) {
				// Only rises and a reset to 0 notify achievements and quests. A drop to another
				// nonzero value just updates the field.
				if (value > combo) {
					int incCombo = value - combo;
					comboSum += incCombo;

					AchievementsController.Instance.DoForAchieve<AchieveCounterData>(AchievementTypes.Combo, (d) => { d.AddValue(incCombo); });
					QuestController.Instance.Notify("Combo", incCombo);
				} else if (value == 0) {
					AchievementsController.Instance.DoForAchieve<AchieveCounterData>(AchievementTypes.Combo, (d) => { d.InitValue(); });

					QuestController.Instance.Notify("Combo", 0);
				}

				combo = value;
				
				if (OnComboChanged != null) {
					OnComboChanged();
				}
			}
		}
	}
	
	public bool IsCombo { get { return Combo > 2; } }
	
	/// <summary>
	/// The multiplier is 1 up to a combo of 2, then Combo / ComboMultiplierStep + 2. With a step of
	/// 5, a combo of 7 gives 1 + 2 = 3.
	/// </summary>
	public int ComboScoreMultiplier { get { return IsCombo ? Combo / PlayerController.Instance.PlayerInfo.Settings.ComboMultiplierStep + 2 : 1;  } }
	public override int TopScores { get { return PlayerController.Instance.PlayerInfo.MaxScore; } }
	protected override string LeaderboardID { get { return "LEADERBOARD_ID_PLACEHOLDER"; } }

	public virtual void FailShoot() {
		Combo = 0;
	}
	
	public virtual void SuccessShoot(int scores) {
		// The combo rises before the multiplier is read, so the third hit in a row is the first
		// one boosted.
		Combo++;
		Score += scores * ComboScoreMultiplier;
	}

	public virtual void SuccessShootBoss(int scores) {
		Combo++;
		Score += scores * ComboScoreMultiplier;
	}

	public override void EndGame(bool win) {
		isNewRecord = PlayerController.Instance.PlayerInfo.MaxScore < Score && Score >= PlayerController.Instance.PlayerInfo.Settings.MinTopScore;

		if (isNewRecord || PlayerController.Instance.PlayerInfo.MaxScore < Score) {
			PlayerController.Instance.PlayerInfo.MaxScore = Score;
			PlayerController.Instance.PlayerInfo.MaxScoreSkinID = PlayerController.Instance.PlayerInfo.CurrentSkinID;

			ReportScore(Score);

			InstancesManager.PlayersManager.Sync();
		}
	}
}
