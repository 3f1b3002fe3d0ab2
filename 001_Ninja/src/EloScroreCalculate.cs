/*
 * Tracks one Elo-rated match's shots, combo and bonus use, and at the end turns them into a rating
 * change for the player. The game controller passed to the constructor feeds bonus events into
 * BonusUses. The shot overrides count kills and misses, and the Combo setter records the peak.
 * EndGame must run once, after play, because it reads those counters, updates the win streak and
 * writes the result into the player's stored Elo score.
 */
using System.Collections.Generic;
using UnityEngine;
using Ninja;

public class EloScroreCalculate : NinjaScoresCalculate
{
    protected EloSettingsModel settings;

    public Dictionary<BonusTypes, int> BonusUses = new Dictionary<BonusTypes, int>();
    public Dictionary<BonusTypes, int> BonusKills = new Dictionary<BonusTypes, int>();

    protected int failCount = 0;
    protected int killCount = 0;
    protected int maxCombo = 0;
    NinjaShooterController gun;
    protected int scoresIncrement = 0;
    protected bool win = false;

    public EloScroreCalculate(Ninja.Game gc)
    {
        settings = CurrentGameState.Instance.GetModel<EloSettingsModel>(EloSettingsModel.Path);
        // The settings are read once here. This subscription is what fills BonusUses, so no bonus
        // is counted unless this controller raises OnBonusExecute.
        gc.OnBonusExecute += OnBonusExecute;
        gun = gc.gun;
    }

    public int FailCount
    {
        get { return failCount; }
    }

    public int KillCount
    {
        get{ return killCount;}
    }

    public int MaxCombo
    {
        get
        {
            return maxCombo;
        }
    }

    public override int Combo
    {
        get
        {
            return base.Combo;
        }
        set
        {
            if (base.Combo != value)
            {
                base.Combo = value;
                // maxCombo only ever rises, so it keeps the peak even after Combo falls back.
                if (value > maxCombo)
                    maxCombo = value;
            }
        }
    }

    public float Accuracy
    {
        get
        {
            float accuracy = 0;
            // With no shots the result is 0 rather than a division by zero; 3 kills and 1 miss
            // give 3 / 4 = 0.75.
            if (KillCount + FailCount > 0)
                accuracy = (float)KillCount / (KillCount + FailCount);
            return accuracy;
        }
    }

    public override bool IsNewRecord
    {
        get { return false; }
    }

    public int ScoresIncrement
    {
        get { return scoresIncrement; }
    }

    public bool Win
    {
        get { return win;}
    }

    public override string GetLocalTopLabelID
    {
        get { return "ID_Text_CurrentELO_Score"; }
    }

    public override int TopScores
    {
        get
        {
            return PlayerController.Instance.PlayerInfo.EloScore;
        }
    }

    protected override string LeaderboardID
    {
        get
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// Counts uses per bonus type, adding the key with 1 on its first use.
    /// </summary>
    protected void OnBonusExecute(BonusTypes bonusType)
    {
        if (BonusUses.ContainsKey(bonusType))
        {
            BonusUses[bonusType]++;
        }
        else
        {
            BonusUses[bonusType] = 1;
        }
    }

    public void GetWinScores(out int winStreakScore, out int accuracyScore, out int maxComboScore, out int scoresScore)
    {
        // EndGame calls this after incrementing the streak, so the current win counts: with a
        // divider of 3, a streak rising from 6 to 7 gives 7 / 3 = 2. This part and the combo and
        // score parts each floor at 1, and each divider must be nonzero for the integer division.
        winStreakScore = Mathf.Max(1, PlayerController.Instance.PlayerInfo.NetWinStreake / settings.WinStreakDivider);
        accuracyScore = 0;
        // Gives one point per threshold the accuracy reaches: steps 0.5 and 0.8 with accuracy 0.75
        // give 1.
        for(int i = 0; i < settings.AccuracySteps.Count; i++)
        {
            if (Accuracy >= settings.AccuracySteps[i])
                accuracyScore++;
        }
        maxComboScore = Mathf.Max(1, maxCombo / settings.MaxComboDivider);
        scoresScore = Mathf.Max(1, Score / settings.ScoresDivider);
    }

    public void GetLooseScore(out int looseScore)
    {
        // Holds the value EndGame set, which is negative after a loss.
        looseScore = scoresIncrement;
    }

    public override void FailShoot()
    {
        base.FailShoot();

        failCount++;
    }

    public override void SuccessShoot(int scores)
    {
        base.SuccessShoot(scores);
        killCount++;
    }

    public override void EndGame(bool win)
    {
        this.win = win;
        if (win)
        {
            PlayerController.Instance.PlayerInfo.NetWinStreake++;
            int winStreakIncrement, accuracyIncrement, maxComboIncrement, scoresIncrement;
            GetWinScores(out winStreakIncrement, out accuracyIncrement, out maxComboIncrement, out scoresIncrement);
            // The four parts are summed, and three of them floor at 1. The total is saved as
            // LastScoreIncrement so that a later loss can be sized from it.
            this.scoresIncrement = winStreakIncrement + accuracyIncrement + maxComboIncrement + scoresIncrement;
            PlayerController.Instance.PlayerInfo.LastScoreIncrement = this.scoresIncrement;
        }
        else
        {
            PlayerController.Instance.PlayerInfo.NetWinStreake = 0;
            // On a loss the streak resets and the penalty is half the last win's increment,
            // truncated toward zero, so 7 gives -3. LastScoreIncrement is left unchanged here, so
            // repeated losses take the same amount. With no stored increment the penalty is a
            // Randomizer value from the loss bounds, capped at the current EloScore.
            scoresIncrement = PlayerController.Instance.PlayerInfo.LastScoreIncrement != 0 ? (-PlayerController.Instance.PlayerInfo.LastScoreIncrement / 2) : (-Mathf.Min(Randomizer.GetRandValue(settings.LooseScoreMin, settings.LooseScoreMax), PlayerController.Instance.PlayerInfo.EloScore));
        }
        // Only a game played while PvpSeasonPlayed is still false sets the weekly chest date from
        // the network settings.
        if (!PlayerController.Instance.PlayerInfo.PvpSeasonPlayed)
        {
            PlayerController.Instance.PlayerInfo.NextWeeklyChestDate = PlayfabController.Instance.NetSettings.WeeklyPvPRewardResetDayOfTime;
        }
        PlayerController.Instance.PlayerInfo.PvpSeasonPlayed = true;
        // Applied for both outcomes; scoresIncrement is negative on a loss.
        PlayerController.Instance.PlayerInfo.EloScore += scoresIncrement;
    }
}
