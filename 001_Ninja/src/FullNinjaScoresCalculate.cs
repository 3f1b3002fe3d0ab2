/*
 * Extends the combo-based scoring with end-of-game bonuses for accuracy, best combo and bosses,
 * and with per-game counts of kills and bonus uses. Shot counts are read live from the game's
 * shooter, so Accuracy reflects whatever TotalShots and FailedShots hold at that moment. The
 * constructor subscribes to the game's bonus event. EndGame adds the bonuses to the score, stores
 * any higher maximum and reports it.
 */
using UnityEngine;
using System.Collections.Generic;
using Ninja;

public class FullNinjaScoresCalculate : NinjaScoresCalculate {
	protected int killsCount;
	protected int maxCombo;
	private NinjaShooterController gun;
	protected float bestAccuracy;
	protected int scoresIncrement;
	protected bool win;
	public int BossCount;
	public int GoldCollected;
	protected EloSettingsModel settings;
	public int xpAdd;

	/// <summary>
	/// Counts bonus activations by type, filled from the game's OnBonusExecute event.
	/// </summary>
	public Dictionary<BonusTypes, int> BonusUses = new Dictionary<BonusTypes, int>();
	public Dictionary<BonusTypes, int> BonusKills = new Dictionary<BonusTypes, int>();

	public FullNinjaScoresCalculate(Ninja.Game gc) {
		settings = CurrentGameState.Instance.GetModel<EloSettingsModel>(EloSettingsModel.Path);
		gc.OnBonusExecute += OnBonusExecute;
		gun = gc.gun;
	}

	public int FailCount { get { return gun.FailedShots; } }
	public int KillsCount { get { return killsCount; } }
	public int MaxCombo { get { return maxCombo; } }

	public override int Combo {
		set {
			if (Combo != value) {
				base.Combo = value;
				// Keeps the highest combo reached, so a later reset to 0 leaves it unchanged and
				// ComboBonus uses the peak.
				if (value > maxCombo) {
					maxCombo = value;
				}
			}
		}

		get {
			return base.Combo;
		}
	}

	protected float Accuracy {
		get {
			var result = 0f;

			// The guard makes a game with no shots give 0 instead of dividing by zero. For
			// example, 8 total and 2 failed give 8 / 10 = 0.8.
			if (gun.TotalShots + FailCount > 0) {
				result = (float)gun.TotalShots / (gun.TotalShots + FailCount);
			}

			return result;
		}
	}

	public float FinalAccuracy {
		get {
			// Returns the accuracy snapshot taken when IsNewRecord or EndGame last detected a record.
			return IsNewRecord ? bestAccuracy : Accuracy;
		}
	}

	public int AccBonus {
		get {
			// The bonus grows with the square of accuracy: a Score of 1000 at accuracy 0.8 gives
			// 1000 * 0.64 / 4 = 160.
			return (int)(Score * Accuracy * Accuracy / 4);
		}
	}

	public int ComboBonus {
		get {
			// This is integer division, so a best combo of 12 gives 144 / 30 = 4.
			return MaxCombo * MaxCombo / 30;
		}
	}

	public int BossBonus {
		get {
			return 100 * BossCount * BossCount;
		}
	}

	public override bool IsNewRecord {
		get {
			var score = Score + AccBonus + ComboBonus + BossBonus;

			// The flag is set only when a standalone maximum already exists and the total beats it
			// and reaches MinTopScore. The getter never clears the flag, and reading it also
			// snapshots accuracy.
			if (PlayerController.Instance.PlayerInfo.GetMaxScore(NetMode.Standalone) > 0 
				&& score >= PlayerController.Instance.PlayerInfo.Settings.MinTopScore 
				&& score > PlayerController.Instance.PlayerInfo.GetMaxScore(NetMode.Standalone)
			) {
				bestAccuracy = Accuracy;
				isNewRecord = true;
			}

			return isNewRecord;
		}
	}

	public int ScoresIncrement {
		get {
			return scoresIncrement;
		}
	}

	public bool Win { get { return win; } }

	protected void OnBonusExecute(BonusTypes bonusType) {
		if (BonusUses.ContainsKey(bonusType)) {
			BonusUses[bonusType]++;
		} else {
			BonusUses[bonusType] = 1;
		}
	}

	public override void SuccessShoot(int scores) {
		base.SuccessShoot(scores);
		killsCount++;
	}

	public override void SuccessShootBoss(int scores) {
		// Goes through SuccessShoot, so a boss also counts as a kill and raises the combo.
		SuccessShoot(scores);
		BossCount++;
	}

	public override void EndGame(bool win) {
		this.win = win;
		var score = Score + AccBonus + ComboBonus + BossBonus;
		// A record needs the total to beat the stored maximum and reach MinTopScore. A higher
		// total below that minimum still replaces the stored maximum below without being flagged.
		isNewRecord = PlayerController.Instance.PlayerInfo.MaxScore < score && score >= PlayerController.Instance.PlayerInfo.Settings.MinTopScore;

		if (isNewRecord || PlayerController.Instance.PlayerInfo.MaxScore < score) {
			bestAccuracy = Accuracy;
			PlayerController.Instance.PlayerInfo.MaxScore = score;
			PlayerController.Instance.PlayerInfo.MaxScoreSkinID = PlayerController.Instance.PlayerInfo.CurrentSkinID;

			ReportScore(score);

			InstancesManager.PlayersManager.Sync();
		}
	}
}
