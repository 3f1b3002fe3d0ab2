using System.Collections.Generic;

/// <summary>
/// One page (startPos, count) of a lobby leaderboard that is being loaded. Rows that show a
/// position of this page wait on it; when the page arrives they are filled from the board's data.
/// </summary>
public class LobbyBoardPartition
{
    public LobbyBoard board;
    public int startPos;
    public int count;

    readonly List<LobbyBoardLine> waitingLines = new List<LobbyBoardLine>();

    public void Add(LobbyBoardLine line)
    {
        if (!waitingLines.Contains(line))
        {
            waitingLines.Add(line);
        }
    }

    public void Clear()
    {
        waitingLines.Clear();
    }

    /// <summary>
    /// Keeps the rows in the board. A short page is the last one, so the board learns its size
    /// (and shows its rows again); otherwise the board grows to one row past this page, and the
    /// rows still waiting on this page are filled.
    /// </summary>
    public void OnLoadSuccess(List<LeaderboardPositionInfo> list)
    {
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i] != null && !board.LobbyPlayerDataSortedDict.ContainsKey(list[i].Pos))
            {
                board.LobbyPlayerDataSortedDict.Add(list[i].Pos, list[i]);
            }
        }
        List<LobbyBoardLine> lines = new List<LobbyBoardLine>(waitingLines);
        waitingLines.Clear();
        if (list.Count < count)
        {
            board.SetPlayersCount(startPos + list.Count);
            return;
        }
        board.maxArrayListSize = startPos + count + 1;
        board.Grid.minIndex = -board.maxArrayListSize;
        for (int i = 0; i < lines.Count; i++)
        {
            LobbyBoardLine line = lines[i];
            LeaderboardPositionInfo info;
            if (line == null || line.Partition != this)
            {
                continue;
            }
            if (board.LobbyPlayerDataSortedDict.TryGetValue(line.Pos, out info))
            {
                line.Init(info, info.Pos != board.maxArrayListSize - 1);
            }
            else
            {
                line.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// The waiting rows stop waiting, and the page no longer holds any position, so the next
    /// time such a row scrolls in, a new page is asked for.
    /// </summary>
    public void OnLoadFail()
    {
        for (int i = 0; i < waitingLines.Count; i++)
        {
            if (waitingLines[i] != null && waitingLines[i].Partition == this)
            {
                waitingLines[i].ShowEmpty();
            }
        }
        waitingLines.Clear();
        count = -startPos;
    }
}
