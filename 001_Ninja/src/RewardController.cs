/*
 * Keeps league rewards as Elo changes and pays them out at week end. League segments are computed
 * as (Elo − StartElo) / EloStep with integer division. Start registers the singleton instance and
 * hooks Elo changes. Each segment's gold is recorded once in ReceivedLeaguePrizes, and rising past
 * the last segment of a league adds that league's prize items. ResetWeekChest delivers the pending
 * prizes, resets Elo, and pre-marks the segments below the new score.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class RewardController : MonoBehaviourEx 
{
    public static RewardController Instance;
    private void Start()
    {
        Instance = this;
        PlayerController.Instance.PlayerInfo.OnEloChanged += OnEloChanged;
        PlayfabController.Instance.OnLoginSuccess += OnLogin;
    }

    private void OnLogin()
    {
        
    }

    /// <summary>
    /// With StartElo 1000 and EloStep 100, going from 1150 to 1210 moves segment 1 to 2. newLeague
    /// never drops below the season's best, so a fall in Elo earns nothing.
    /// </summary>
    private void OnEloChanged(int oldElo, int newElo)
    {
        var oldLeague = (oldElo - PlayfabController.Instance.NetSettings.StartElo) / PlayfabController.Instance.NetSettings.EloStep;
        var newLeague = Math.Max(PlayerController.Instance.PlayerInfo.BestLeagueInThisSeason, (newElo - PlayfabController.Instance.NetSettings.StartElo) / PlayfabController.Instance.NetSettings.EloStep);
        if (oldLeague < newLeague)
        {
            if (!PlayerController.Instance.PlayerInfo.ReceivedLeaguePrizes.Contains(newLeague))
            {
                PlayerController.Instance.PlayerInfo.ReceivedLeaguePrizes.Add(newLeague);
                PlayerController.Instance.PlayerInfo.Reward.Gold +=
                    PlayfabController.Instance.NetSettings
                        .Leagues[PlayfabController.Instance.LeagueNum(oldElo)]
                        .SegmentRewards[
                        PlayfabController.Instance.NetSettings.SubLeagueCount -
                        PlayfabController.Instance.SubLeagueNum(oldElo)];
                // When the old segment is the last of its league (remainder SubLeagueCount − 1),
                // the regular prizes of the league reached are also queued.
                if (oldLeague % PlayfabController.Instance.NetSettings.SubLeagueCount ==
                    PlayfabController.Instance.NetSettings.SubLeagueCount - 1)
                {
                    PlayerController.Instance.PlayerInfo.Reward.prizes.AddRange(PlayfabController.Instance.NetSettings.Leagues[PlayfabController.Instance.LeagueNum(newElo)].RegularPrizeItemsList);
                }
            }
        }
    }

    /// <summary>
    /// True only when a next-chest date has been set (later than the NullDateTime sentinel) and
    /// that moment has passed in UTC.
    /// </summary>
    public bool IsWeekEnd()

    {
        if (PlayerController.Instance.PlayerInfo.NextWeeklyChestDate > PlayerInfoModel.NullDateTime && 
            PlayerController.Instance.PlayerInfo.NextWeeklyChestDate < DateTime.UtcNow) {
            return true;
        }
        return false;
    }

    public void ResetWeekChest()
    {
        PlayerController.Instance.PlayerInfo.ReceivedLeaguePrizes.Clear();
        PlayerController.Instance.PlayerInfo.ResetElo();
        PlayerController.Instance.PlayerInfo.PvpSeasonPlayed = false;
        PlayerController.Instance.PlayerInfo.NextWeeklyChestDate = PlayerInfoModel.NullDateTime;
        // Each prize with count n is added to the inventory n times with Count set to 1, after its
        // model is looked up by ItemName.
        for (var i = 0; i < PlayerController.Instance.PlayerInfo.Reward.prizes.Count; i++)
        {
            var item = PlayerController.Instance.PlayerInfo.Reward.prizes[i];
            var count = item.Count;
            item.Count = 1;
            for (int j = 0; j < count; j++)
            {
                item.Model = CurrentGameState.Instance.GetModel<ItemModel>(item.ItemName);
                PlayerController.Instance.Inventory.AddInventoryItem(item);
            }
        }
        PlayerController.Instance.PlayerInfo.Reward = new Reward();
        // After ResetElo, segments 0 to i−1 below the current score are marked as received and
        // their gold is queued. With SubLeagueCount 3 and i = 4, this covers segments 0–2 of
        // league 0 and segment 0 of league 1.
        for (int i = (PlayerController.Instance.PlayerInfo.EloScore - PlayfabController.Instance.NetSettings.StartElo) /
                     PlayfabController.Instance.NetSettings.EloStep, j = 0;
            j < i; j++)
        {
            PlayerController.Instance.PlayerInfo.ReceivedLeaguePrizes.Add(j);
            PlayerController.Instance.PlayerInfo.Reward.Gold +=
                PlayfabController.Instance.NetSettings
                    .Leagues[j / PlayfabController.Instance.NetSettings.SubLeagueCount]
                    .SegmentRewards[
                    j % PlayfabController.Instance.NetSettings.SubLeagueCount];
        }

        // One-shot listener: it detaches on the first settings update.
        PlayfabController.Instance.OnNetSettingsUpdate += OnNetSettingsUpdate;
        PlayfabController.Instance.UpdateNetSettings();
    }

    private void OnNetSettingsUpdate()
    {
        PlayfabController.Instance.OnNetSettingsUpdate -= OnNetSettingsUpdate;
    }
}
