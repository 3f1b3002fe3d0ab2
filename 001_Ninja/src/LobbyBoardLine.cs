using System;
using UnityEngine;

/// <summary>
/// One row of a lobby leaderboard (a wrapped grid row, or the player's own row): place, name, Elo
/// and avatar. A row whose page is still loading shows its place and waits on its partition.
/// </summary>
public class LobbyBoardLine : MonoBehaviourEx
{
    public UILabel PosLabel;
    public UILabel NameLabel;
    public UILabel EloLabel;
    public UISprite AvatarSprite;
    public UISprite ScoreIcon;
    public UIWidget Background;
    public GameObject Separator;
    public GameObject LoadingMark;

    [NonSerialized] public int Pos;
    [NonSerialized] public LobbyBoardPartition Partition;

    /// <summary>
    /// Shows a loaded row; separator says whether the line under it shows (not under the last
    /// row). The player's own row is the one with the logged-in PlayFab id; another player's row without a
    /// display name shows the net settings' default player name.
    /// </summary>
    public void Init(LeaderboardPositionInfo info, bool separator)
    {
        Partition = null;
        Pos = info.Pos;
        bool own = info.PlayFabId == PlayfabController.Instance.PlayFabId;
        PlayerInfoModel player = PlayerController.Instance.PlayerInfo;
        PosLabel.text = (info.Pos + 1).ToString();
        NameLabel.text = own ? player.Name : info.Name ?? CurrentGameState.Instance.GetModel<NetSettingsModel>(NetSettingsModel.Path).PlayerName;
        EloLabel.text = info.Elo.ToString();
        LobbyBoard board = GetComponentInParent<LobbyBoard>();
        // Rows are reused as the list scrolls: one that is not the player's takes the template's avatar and colour back.
        LobbyBoardLine template = board != null ? board.BoardLineTemplate.GetComponent<LobbyBoardLine>() : this;
        AvatarSprite.spriteName = info.Avatar ?? (own ? player.Avatar : template.AvatarSprite.spriteName);
        if (board != null)
        {
            ScoreIcon.spriteName = board.ScoreIconName;
            Background.color = own ? board.SelectedLineColor : template.Background.color;
        }
        Separator.SetActive(separator);
        LoadingMark.SetActive(false);
    }

    /// <summary>A row whose data is in the partition's page, which is still loading.</summary>
    public void Init(int pos, LobbyBoardPartition partition)
    {
        Pos = pos;
        Partition = partition;
        PosLabel.text = (pos + 1).ToString();
        NameLabel.text = string.Empty;
        EloLabel.text = string.Empty;
        Separator.SetActive(true);
        LoadingMark.SetActive(true);
        partition.Add(this);
    }

    /// <summary>The page could not be loaded: the row keeps its place only.</summary>
    public void ShowEmpty()
    {
        Partition = null;
        LoadingMark.SetActive(false);
    }
}
