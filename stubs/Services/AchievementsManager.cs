// Stand-in for the platform game service (sign-in, leaderboards): signs in a local player a second later and keeps the best reported scores.
using System;
using System.Collections.Generic;
using UnityEngine;

public class AchievementsManager
{
    public static event Action<bool> OnConnected;

    readonly Dictionary<string, int> bestScores = new Dictionary<string, int>();
    string userId;

    public bool IsConnected { get; private set; }
    public bool IsConnecting { get; private set; }

    public void Connect()
    {
        Connect(true);
    }

    public void Connect(bool silent)
    {
        if (IsConnected || IsConnecting)
            return;
        IsConnecting = true;
        ServiceCallbacks.Later(() =>
        {
            userId = SystemInfo.deviceUniqueIdentifier;
            IsConnecting = false;
            IsConnected = true;
            if (OnConnected != null)
                OnConnected(true);
        }, 1f);
    }

    public string GetUserID()
    {
        return IsConnected ? userId : string.Empty;
    }

    public string GetUserName()
    {
        return IsConnected ? "Player" : string.Empty;
    }

    public void ReportScore(string leaderboardId, int score)
    {
        if (!IsConnected)
            return;
        int best;
        if (!bestScores.TryGetValue(leaderboardId, out best) || score > best)
            bestScores[leaderboardId] = score;
    }

    // No platform UI here: the board is printed instead.
    public void ShowLeaderboardUI()
    {
        if (!IsConnected)
        {
            Connect(false);
            return;
        }
        foreach (var s in bestScores)
            Debug.Log("Leaderboard " + s.Key + ": " + GetUserName() + " " + s.Value);
    }
}
