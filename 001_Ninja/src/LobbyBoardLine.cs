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
    /// row). A row without a name is the player's own (statistic rows carry no name).
    /// </summary>
    public void Init(LeaderboardPositionInfo info, bool separator)
    {
        Partition = null;
        Pos = info.Pos;
        bool own = info.Name == null;
        PlayerInfoModel player = PlayerController.Instance.PlayerInfo;
        PosLabel.text = (info.Pos + 1).ToString();
        NameLabel.text = own ? player.Name : info.Name;
        EloLabel.text = info.Elo.ToString();
        if (info.Avatar != null || own)
        {
            AvatarSprite.spriteName = info.Avatar ?? player.Avatar;
        }
        LobbyBoard board = GetComponentInParent<LobbyBoard>();
        if (board != null)
        {
            ScoreIcon.spriteName = board.ScoreIconName;
            if (own)
            {
                Background.color = board.SelectedLineColor;
            }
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
