/*
 * Shows a leaderboard in a scroll list that reuses a small pool of row objects. Init asks
 * PlayfabController for the first page of rows and for the player's own row; both replies reach
 * the board through static handlers that take the board as an argument. Loaded rows are stored by
 * zero-based position in LobbyPlayerDataSortedDict, and maxArrayListSize sets how many positions
 * the list shows. ShowSelectedTopList builds the pool once and sets the Grid index range.
 * OnInitializeItem fills each recycled row either from the dictionary or from a
 * LobbyBoardPartition page, and it creates that page when no page covers the row. DeInit destroys
 * the pool and clears the pages and the collected rows.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Класс таблицы лидеров в PVP-лобби
/// </summary>
[System.Serializable]
public class LobbyBoard : MonoBehaviourEx
{
    /// <summary>
    /// DeInit sets this to the league board's rows, but only when that board holds any rows.
    /// </summary>
    public static SortedDictionary<int, LeaderboardPositionInfo> LeagueLobbyPlayerDataSortedDict;

    /// <summary>
    /// Because this is static, it outlives each board instance; a later league Init draws the
    /// player line from it at once, before the new statistic arrives.
    /// </summary>
    private static LeaderboardPositionInfo lastPlayerLeaderboardInfo = null;

    public enum BoardType
    {
        GlobalTop,
        League,
        Prizes,
    };

    public UIScrollView ScrollView;
    public UIWrapContent Grid;
    public GameObject BoardLineTemplate;

    /// <summary>
    /// A page that returns fewer rows than this is taken as the last one, and it fixes the total
    /// row count.
    /// </summary>
    public int PortionSize = 10; // количество данных для загрузки за одну порцию
    [System.NonSerialized]
    public SortedDictionary<int, LeaderboardPositionInfo> LobbyPlayerDataSortedDict = new SortedDictionary<int, LeaderboardPositionInfo>();
    public string ScoreIconName = "ui_main_slot_premium_necklace_2";

    public LobbyBoardLine PlayerLine;
    public Color SelectedLineColor;
    public BoardType boardType;
    /// <summary>
    /// Positions at or above this value are hidden. The GlobalTop board grows it by one past each
    /// full page, and a league board sets it to a fixed 20.
    /// </summary>
    public int maxArrayListSize = 1; // неизвестно количество игроков - прогрессирующий список

    [System.NonSerialized]
    public List<LobbyBoardPartition> TopListPartitions = new List<LobbyBoardPartition>();
    private List<LobbyBoardLine> linesList = new List<LobbyBoardLine>();
    private List<LeaderboardPositionInfo> allLeaderboardInfos = new List<LeaderboardPositionInfo>();

	public GameObject loadingStar;

	/// <summary>
	/// Stays -1 until a short page shows how many rows exist in total.
	/// </summary>
	public int LeaderBoardSize = -1;

	private LeaderboardPositionInfo playerLeaderboardInfo;

	/// <summary>
	/// Init loads data only while this is true, and ShowSelectedTopList sets it to false after it
	/// builds the row pool.
	/// </summary>
	private bool isStart = true;

	public void Init(BoardType boardType)
	{
		this.boardType = boardType;

		// Every call stops coroutines and hides the template and the player line; only the first
		// call goes on to load data.
		this.StopAllCoroutines();
		BoardLineTemplate.SetActive(false);
		PlayerLine.gameObject.SetActive(false);

		// чтобы инитить доску только один раз, а не по каждому нажатию
		if (!isStart)
			return;

		ShowLoading();

		if (boardType == BoardType.GlobalTop)
		{
			// The first page always starts at position 0, so its reply rebuilds the list in
			// OnDataLoadedSuccessImpl.
			PlayfabController.Instance.GetLeaderBoard(0, PortionSize, l => OnDataLoadedSuccess(this, l), () => OnDataLoadedFailed(this));
			PlayfabController.Instance.GetPlayerStatistic(r => OnPlayerStatisticLoad(this, r), () => OnDataLoadedFailed(this));
		}
		else
		{
			// A league board shows 20 rows and loads them in a single request, with no paging.
			maxArrayListSize = 20;
			PlayfabController.Instance.GetLeagueLeaderBoard(l => OnDataLoadedSuccess(this, l), () => OnDataLoadedFailed(this));
			PlayfabController.Instance.GetLeaguePlayerStatistic(r => OnPlayerStatisticLoad(this, r), () => OnDataLoadedFailed(this));
			// Shows the cached league row at once with the player's current EloScore; the fresh
			// statistic replaces it when it loads.
			if (lastPlayerLeaderboardInfo != null)
			{
				lastPlayerLeaderboardInfo.Elo = PlayerController.Instance.PlayerInfo.EloScore;
				PlayerLine.Init(lastPlayerLeaderboardInfo, false);
				PlayerLine.gameObject.SetActive(true);	
			}
		}
	}

	public void ShowLoading()
	{
		loadingStar.SetActive(true);
	}

	public void HideLoading()
	{
		loadingStar.SetActive(false);
	}


	public void Activate()
	{
		gameObject.SetActive(true);
		ShowSelectedTopList();
	}

	public void DeActivate()
	{
		gameObject.SetActive(false);
	}

	private static void OnPlayerStatisticLoad(LobbyBoard instance, LeaderboardPositionInfo res)
	{
		// Unity's overloaded null check is also true for a destroyed board, so a late reply does
		// nothing in that case.
		if (instance != null)
			instance.OnPlayerStatisticLoadImpl(res);
	}

	private void OnPlayerStatisticLoadImpl(LeaderboardPositionInfo res)
	{
		HideLoading();

		Debug.Log("OnPlayerStatisticLoad");

		playerLeaderboardInfo = res;

		// Only the league result is cached in the static field.
		if (boardType == BoardType.League)
			lastPlayerLeaderboardInfo = res;

		PlayerLine.Init(playerLeaderboardInfo, false);
		PlayerLine.gameObject.SetActive(true);
	}

	public void DeInit()
    {
        for (int i = 0; i < linesList.Count; i++)
        {
            Destroy(linesList[i].gameObject);
        }
        linesList.Clear();

        for (int i = 0; i < TopListPartitions.Count; i++)
        {
            TopListPartitions[i].Clear();
        }
        TopListPartitions.Clear();

        // The league rows are kept in the static dictionary before the per-board data is cleared.
        if (boardType == BoardType.League && LobbyPlayerDataSortedDict.Count > 0)
        {
            LeagueLobbyPlayerDataSortedDict = LobbyPlayerDataSortedDict;
        }

        allLeaderboardInfos.Clear();
    }

    private static void OnDataLoadedSuccess(LobbyBoard instance, List<LeaderboardPositionInfo> leaderboardPositionInfos)
    {
        if (instance != null)
            instance.OnDataLoadedSuccessImpl(leaderboardPositionInfos);
    }

    private void OnDataLoadedSuccessImpl(List<LeaderboardPositionInfo> leaderboardPositionInfos)
    {
		HideLoading();
        Debug.Log("OnLoadSuccess LobbyBoard");

        this.StopAllCoroutines();

        // For a short page, the total equals the rows already collected plus this page. For
        // example, 10 collected plus 4 new gives 14 positions, so positions 0 to 13 are shown.
        if (leaderboardPositionInfos.Count < PortionSize)
        {
            SetPlayersCount(allLeaderboardInfos.Count + leaderboardPositionInfos.Count);
        }
        else if (boardType == BoardType.GlobalTop)
        {
            // A full page: one row more, so the next page is asked for when that row scrolls in.
            maxArrayListSize = allLeaderboardInfos.Count + leaderboardPositionInfos.Count + 1;
        }

        allLeaderboardInfos.AddRange(leaderboardPositionInfos);

        // Copies rows into the dictionary by position, stopping at the first null row or the first
        // position already stored.
        for (int i = 0; i < leaderboardPositionInfos.Count; i++)
        {
            var info = leaderboardPositionInfos[i];
            if (info == null)
                break;

            if (LobbyPlayerDataSortedDict.ContainsKey(info.Pos))
                break;

            LobbyPlayerDataSortedDict.Add(info.Pos, info);
        }

        InputHelper.HideActivityView();

        // Only a page that starts at position 0 rebuilds the list here.
        if (leaderboardPositionInfos.Count > 0 && leaderboardPositionInfos[0].Pos == 0)
        {
            ShowSelectedTopList();
        }
    }

    /// <summary>
    /// Stores rows and refreshes the list like the second half of OnDataLoadedSuccessImpl, but it
    /// changes neither the sizes nor allLeaderboardInfos.
    /// </summary>
    private void Preview(List<LeaderboardPositionInfo> leaderboardPositionInfos)
    {
        for (int i = 0; i < leaderboardPositionInfos.Count; i++)
        {
            var info = leaderboardPositionInfos[i];
            if (info == null)
                break;

            if (LobbyPlayerDataSortedDict.ContainsKey(info.Pos))
                break;

            LobbyPlayerDataSortedDict.Add(info.Pos, info);
        }

        InputHelper.HideActivityView();

        if (leaderboardPositionInfos.Count > 0 && leaderboardPositionInfos[0].Pos == 0)
        {
            ShowSelectedTopList();
        }
    }

    private static void OnDataLoadedFailed(LobbyBoard instance)
    {
        if (instance != null)
            instance.OnDataLoadedFailedImpl();
    }

    /// <summary>
    /// Failures of both page requests and statistic requests end here: the loading star is hidden
    /// and an error window is shown.
    /// </summary>
    private void OnDataLoadedFailedImpl()
    {
		HideLoading();
        Debug.LogError("# OnDataLoadedFailed");
        MessageWindowView.Show(MessageWindowView.MessageType.Error);
    }

    /// <summary>
    /// Setting maxArrayListSize narrows the visible range, so positions from count upward are
    /// hidden on the next refresh.
    /// </summary>
    public void SetPlayersCount(int count)
    {
        maxArrayListSize = count;
        LeaderBoardSize = count;

        ShowSelectedTopList();
    }

    private void ShowSelectedTopList()
    {
        // The first call builds the pool of rows; later calls only reset the index range and the
        // scroll position.
        if (isStart)
        {
            BoardLineTemplate.SetActive(true);

			// столько строк, чтобы заполнить всю высоту панели
			int linesToFill = Mathf.CeilToInt(ScrollView.panel.height / BoardLineTemplate.UIWidget().height) + 1;
			
			// создаём строки один раз и переиспользуем их (Wrap content)
			for (int i = 0; i < linesToFill; ++i)
			{
				// Each copy sits under Grid with its position and scale reset, and it stays hidden
				// until the wrap content places it.
				var boardline = Instantiate(BoardLineTemplate, Grid.transform).GetComponent<LobbyBoardLine>();
				boardline.transform.localPosition = Vector3.zero;
				boardline.transform.localScale = Vector3.one;
				linesList.Add(boardline);
				boardline.gameObject.SetActive(false);
			}

			Grid.onInitializeItem = OnInitializeItem;
			BoardLineTemplate.SetActive(false);

			isStart = false;
        }

		// The indices are negative, so realIndex runs from 0 down to -maxArrayListSize. The row at
		// position p has realIndex -p; with 14 rows, minIndex is -14.
		Grid.minIndex = -maxArrayListSize;
		Grid.maxIndex = 0;
		Grid.SortBasedOnScrollMovement();
		ScrollView.ResetPosition();
	}

	/// <summary>
	/// Обработчик прокрутки списка строк таблицы результатов
	/// </summary>
	/// <param name="wrapIndex"> индекс прокрутки </param>
	/// <param name="realIndex"> реальный индекс (позиция со знаком минус) </param>
	private void OnInitializeItem(GameObject go, int wrapIndex, int realIndex)
    {
        // For example, realIndex -3 gives position 3.
        var pos = realIndex * -1;

        if (pos < 0 || pos >= maxArrayListSize) // выход за диапазон
        {
            go.SetActive(false);
            return;
        }

        var line = go.GetComponent<LobbyBoardLine>();

        go.SetActive(true);

        // A missing row is the extra row past a full page, or a row that was never loaded. It
        // joins a page that covers it, or a new page is made for it.
        if (!LobbyPlayerDataSortedDict.ContainsKey(pos))
        {
            for (int i = 0; i < TopListPartitions.Count; i++)
            {
                // Partitions are searched in the order they were added; the first whose page
                // covers pos holds the row.
                if (pos >= TopListPartitions[i].startPos && pos < TopListPartitions[i].startPos + TopListPartitions[i].count)
                {
                    line.Init(pos, TopListPartitions[i]);
                    return;
                }
            }

			// создали новую порцию с рекордами
            LobbyBoardPartition partition = new LobbyBoardPartition()
            {
                board = this,
                startPos = pos - pos % PortionSize,
                count = PortionSize,
            };

            // The page is aligned to PortionSize. For example, position 23 with a PortionSize of
            // 10 gives a page covering positions 20 to 29.
            TopListPartitions.Add(partition);
            line.Init(pos, partition);


            // Only GlobalTop requests pages here, so a league page is created but never asked for.
            if (boardType == BoardType.GlobalTop)
            {
                ShowLoading();
                // The index is captured for the callback. The handlers ignore an index that is
                // outside the list, for example after DeInit has cleared it.
                var partitionIndex = TopListPartitions.Count - 1;
                PlayfabController.Instance.GetLeaderBoard(partition.startPos, partition.count,
                                                          l => OnPartitionLoaded(this, partitionIndex, l), () => OnPartitionLoadFailed(this, partitionIndex));
            }
        }
        else
        {
            var leaderboardInfo = LobbyPlayerDataSortedDict[pos];
            // The second argument is false only for the row at the last visible position.
            line.Init(leaderboardInfo, leaderboardInfo.Pos != maxArrayListSize - 1);
        }
	}

	private static void OnPartitionLoaded(LobbyBoard instance, int partitionIndex, List<LeaderboardPositionInfo> leaderboardInfoList)
	{
		if (instance != null)
		{
			instance.HideLoading();
			// A reply that arrives after the page list shrank finds no page at its index, so it is
			// dropped.
			if (partitionIndex >= instance.TopListPartitions.Count)
				return;
			instance.TopListPartitions[partitionIndex].OnLoadSuccess(leaderboardInfoList);
		}
	}

	private static void OnPartitionLoadFailed(LobbyBoard instance, int partitionIndex)
	{
		if (instance != null)
		{
			instance.HideLoading();
			if (partitionIndex >= instance.TopListPartitions.Count)
				return;
			instance.TopListPartitions[partitionIndex].OnLoadFail();
		}
	}
}
