/*
 * Score tracking for zombie mode. It uses the player's stored zombie maximum as the top score and
 * updates it at game end when that maximum is beaten.
 */
using Ninja;
using UnityEngine;
using pumpkin.tween;

public class ZombieScoreCalculate : NinjaScoresCalculate
{
    public override int TopScores
    {
        get
        {
            return PlayerController.Instance.PlayerInfo.ZombieMaxScore;
        }
    }

    public ZombieScoreCalculate() : base()
    {
    }

    #region Localization
    public override string GetLocalTopLabelID
    {
        get { return "ID_Text_ZombieMax_Score"; }
    }
    #endregion

    protected override string LeaderboardID {
		get {
			return string.Empty;
		}
	}

    #region End Game
    public override void EndGame( bool win )
    {
        // Only a strictly higher score counts, for example 120 over a stored 100. An equal 100
        // does not, and then nothing is saved or reported.
        isNewRecord = PlayerController.Instance.PlayerInfo.ZombieMaxScore < Score;

        if (isNewRecord)
        {
            PlayerController.Instance.PlayerInfo.ZombieMaxScore = Score;
            // Reports under an empty leaderboard ID, then syncs player data.
            ReportScore(Score);
            InstancesManager.PlayersManager.Sync();
        }            
    }
    #endregion
}
