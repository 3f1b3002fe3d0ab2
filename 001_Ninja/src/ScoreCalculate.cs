/*
 * Base for per-mode score tracking. It holds the running score and raises OnScoreChanged on
 * change, leaving record detection, top score and leaderboard to subclasses. IsNewRecord stays
 * false until a subclass's EndGame sets it.
 */
using Ninja;
using UnityEngine;
using System;

public abstract class ScoreCalculate
{
    public event Action OnScoreChanged;

    protected int score;
    protected bool isNewRecord;

    public int Score
    {
        get { return score; }
        set
        {
            // Assigning the current value raises nothing, for example setting 10 when the score is
            // already 10.
            if (score != value)
            {
                score = value;

                if (OnScoreChanged != null)
                    OnScoreChanged();
            }
        }
    }

    public ScoreCalculate()
    {
        score = 0;
        isNewRecord = false;
    }

    public virtual bool IsNewRecord
    {
        get { return isNewRecord; }
    }

    #region Localization
    public virtual string GetLocalTopLabelID
    {
        get { return "ID_Text_CurrentMax_Score"; }
    }

    public virtual string GetLocalRecordLabelID
    {
        get { return "ID_Text_CurrentMax_Score_New"; }
    }
    #endregion

    #region End Game
    /// <summary>
    /// Subclasses decide here whether the game's score beats the stored best and set isNewRecord.
    /// </summary>
    public abstract void EndGame(bool win);
    #endregion

    abstract public int TopScores { get; }

    abstract protected string LeaderboardID { get; }

    /// <summary>
    /// Reports to whichever leaderboard the subclass names through LeaderboardID.
    /// </summary>
    protected void ReportScore(int scores)
    {
        InstancesManager.AchievementsManager.ReportScore(LeaderboardID, scores);
    }
}
