/// <summary>
/// A single leaderboard row: player name, Elo, rank and avatar.
/// </summary>
public class LeaderboardPositionInfo
{
    public string Name;
    public int Elo;
    public int Pos;
    public string Avatar;
}
