/// <summary>
/// A single leaderboard row: player name, Elo, rank and avatar, and whose row it is.
/// </summary>
public class LeaderboardPositionInfo
{
    public string PlayFabId;
    public string Name;
    public int Elo;
    public int Pos;
    public string Avatar;
}
