/*
 * Signs in to PlayFab with the Android device ID, then loads title data into NetSettings before
 * marking the client online and raising OnLoginSuccess. Leaderboard, statistic and title-data
 * queries each get an ID and an entry in a shared pending list. Wrappers from ResultRequest and
 * ErrorRequest deliver a reply only while that entry exists, and Update expires entries past their
 * timeout by calling their error callback. Elo changes from PlayerInfo are pushed as a global Elo
 * statistic plus a per-league statistic whose name derives from StartElo, EloStep and the season's
 * best league.
 */
using static Ninja.Game;
using PlayFab;
using PlayFab.ClientModels;
using System;
using System.Collections.Generic;
using UnityEngine;

public class PlayfabController : MonoBehaviourEx
{
    /// <summary>
    /// Set in Awake, so it refers to the most recently awakened instance.
    /// </summary>
    public static PlayfabController Instance;

    /// <summary>
    /// Becomes true only after both the login and the title-data load succeed; nothing here sets it
    /// back to false.
    /// </summary>
    public bool IsOnline;

    /// <summary>
    /// True from Start until login finishes, login fails, or any tracked request times out.
    /// </summary>
    public bool IsConnecting;

    public string PlayFabId;

    public event Action OnLoginSuccess;

    public event Action OnNetSettingsUpdate;

    public event Action OnNetOperationFail;

    /// <summary>
    /// Last issued request ID. Each tracked call pre-increments it, so IDs start at 1.
    /// </summary>
    private int curID;

    /// <summary>
    /// Pending tracked requests. An entry is removed by whichever of its reply, its error or its
    /// timeout comes first, so its callbacks fire at most once.
    /// </summary>
    private List<PlayfabRequest> requests = new List<PlayfabRequest>();

    public NetSettings NetSettings;

    /// <summary>
    /// Turns an Elo into a step index: the Elo above StartElo divided by EloStep, truncated and
    /// clamped at 0. It then groups the steps into leagues of SubLeagueCount. With StartElo 1000,
    /// EloStep 100 and SubLeagueCount 3, an Elo of 1450 gives step 4 and league 1.
    /// </summary>
    public int LeagueNum(int elo)
    {
        int leagueNum = Math.Max((elo - NetSettings.StartElo) / NetSettings.EloStep, 0);
        return leagueNum / NetSettings.SubLeagueCount;
    }

    /// <summary>
    /// Sub-leagues count down from SubLeagueCount to 1 inside a league. With the numbers above,
    /// step 4 gives 3 - 4 % 3 = 2, and step 3 gives 3.
    /// </summary>
    public int SubLeagueNum(int elo)
    {
        int leagueNum = Math.Max((elo - NetSettings.StartElo) / NetSettings.EloStep, 0);
        return NetSettings.SubLeagueCount - leagueNum % NetSettings.SubLeagueCount;
    }

    /// <summary>
    /// Same grouping as the Elo overload, but it uses the season's stored best step index instead
    /// of a live Elo.
    /// </summary>
    public int LeagueNum()
    {
        int bestLeagueInThisSeason = PlayerController.Instance.PlayerInfo.BestLeagueInThisSeason;
        return bestLeagueInThisSeason / NetSettings.SubLeagueCount;
    }

    public int SubLeagueNum()
    {
        int bestLeagueInThisSeason = PlayerController.Instance.PlayerInfo.BestLeagueInThisSeason;
        return NetSettings.SubLeagueCount - bestLeagueInThisSeason % NetSettings.SubLeagueCount;
    }

    protected override void Awake()
    {
        base.Awake();
        Instance = this;
    }

    /// <summary>
    /// Re-fetches title data and replaces NetSettings. On failure, the empty callback leaves the
    /// old settings in place, though ErrorRequest still logs the error.
    /// </summary>
    public void UpdateNetSettings()
    {
        GetNetSettings(delegate (NetSettings newNetSettings)
        {
            NetSettings = newNetSettings;
            if (this.OnNetSettingsUpdate != null)
            {
                this.OnNetSettingsUpdate();
            }
        }, delegate
        {
        });
    }

    /// <summary>
    /// The login creates an account when the device ID is unknown. This call is not added to the
    /// pending list, so Update never times it out.
    /// </summary>
    public void Start()
    {
        IsConnecting = true;
        PlayFab.ClientModels.LoginWithAndroidDeviceIDRequest loginWithAndroidDeviceIDRequest = new PlayFab.ClientModels.LoginWithAndroidDeviceIDRequest
        {
            AndroidDevice = SystemInfo.deviceModel,
            AndroidDeviceId = SystemInfo.deviceUniqueIdentifier,
            CreateAccount = true,
            OS = SystemInfo.operatingSystem
        };
        PlayFab.PlayFabClientAPI.LoginWithAndroidDeviceID(loginWithAndroidDeviceIDRequest, OnLoginSuccessCallback, OnLoginFailure, null, null);
    }

    private void Update()
    {
        // Walks backwards so that RemoveAt does not skip the next entry.
        for (int i = requests.Count - 1; i >= 0; i--)
        {
            DateTime now = DateTime.Now;
            // A request sent at time T with the default 30-second timeout expires on the first
            // frame after T + 30 s. A reply arriving later finds no entry and is dropped.
            if (requests[i].Time + requests[i].Timeout < now)
            {
                requests[i].OnError();
                if (OnNetOperationFail != null)
                {
                    OnNetOperationFail();
                }
                requests.RemoveAt(i);
                if (IsConnecting)
                {
                    IsConnecting = false;
                }
            }
        }
    }

    /// <summary>
    /// Login alone does not mark the client online; the title data must load too. If that load
    /// fails, only IsConnecting is cleared.
    /// </summary>
    private void OnLoginSuccessCallback(PlayFab.ClientModels.LoginResult result)
    {
        Debug.Log("OnLoginSuccessCallback");
        PlayFabId = result.PlayFabId;
        GetNetSettings(OnNetSettingsLoad, delegate
        {
            IsConnecting = false;
        });
    }

    private void OnNetSettingsLoad(NetSettings netSettings)
    {
        NetSettings = netSettings;
        // Subscribes so that every later Elo change is pushed to the statistics.
        PlayerController.Instance.PlayerInfo.OnEloChanged += OnEloChanged;
        // On the first online session, the current Elo is pushed as if it had just changed, which
        // seeds the statistics. The flag is then cleared so this runs once.
        if (PlayerController.Instance.PlayerInfo.NeverOnline)
        {
            OnEloChanged(PlayerController.Instance.PlayerInfo.EloScore, PlayerController.Instance.PlayerInfo.EloScore);
            PlayerController.Instance.PlayerInfo.NeverOnline = false;
        }
        LoginSuccess();
    }

    private void LoginSuccess()
    {
        IsOnline = true;
        IsConnecting = false;
        if (this.OnLoginSuccess != null)
        {
            this.OnLoginSuccess();
        }
    }

    /// <summary>
    /// The best league is the larger of the stored value and the new Elo's step index, so it never
    /// falls here. The statistic suffix adds StartElo / EloStep to the step index. With StartElo
    /// 1000, EloStep 100, stored 2 and newElo 1450: step 4, old suffix 12, new suffix 14. These
    /// calls bypass the pending list, so failures are only logged.
    /// </summary>
    private void OnEloChanged(int oldElo, int newElo)
    {
        int bestLeague = Math.Max(PlayerController.Instance.PlayerInfo.BestLeagueInThisSeason, (newElo - NetSettings.StartElo) / NetSettings.EloStep);
        int oldLeagueStatistic = PlayerController.Instance.PlayerInfo.BestLeagueInThisSeason + NetSettings.StartElo / NetSettings.EloStep;
        PlayerController.Instance.PlayerInfo.BestLeagueInThisSeason = bestLeague;
        int newLeagueStatistic = bestLeague + NetSettings.StartElo / NetSettings.EloStep;
        PlayFab.ClientModels.UpdatePlayerStatisticsRequest updatePlayerStatisticsRequest = new PlayFab.ClientModels.UpdatePlayerStatisticsRequest
        {
            Statistics = new List<StatisticUpdate>
            {
                new StatisticUpdate {
                    StatisticName = "Elo",
                    Value = newElo
                }
            }
        };
        PlayFab.PlayFabClientAPI.UpdatePlayerStatistics(updatePlayerStatisticsRequest, delegate (PlayFab.ClientModels.UpdatePlayerStatisticsResult result)
        {
            Debug.Log("User statistics updated");
        }, delegate (PlayFab.PlayFabError error)
        {
            Debug.LogError(error.GenerateErrorReport());
        }, null, null);
        updatePlayerStatisticsRequest = new PlayFab.ClientModels.UpdatePlayerStatisticsRequest
        {
            Statistics = new List<StatisticUpdate>
            {
                new StatisticUpdate {
                    StatisticName = "Elo" + newLeagueStatistic.ToString(),
                    Value = newElo
                }
            }
        };
        PlayFab.PlayFabClientAPI.UpdatePlayerStatistics(updatePlayerStatisticsRequest, delegate (PlayFab.ClientModels.UpdatePlayerStatisticsResult result)
        {
            Debug.Log("User statistics updated");
        }, delegate (PlayFab.PlayFabError error)
        {
            Debug.LogError(error.GenerateErrorReport());
        }, null, null);
        // With the example above, Elo and Elo14 are set to 1450. Elo12 is set to 0 only because
        // the league changed.
        if (oldLeagueStatistic != newLeagueStatistic)
        {
            updatePlayerStatisticsRequest = new PlayFab.ClientModels.UpdatePlayerStatisticsRequest
            {
                Statistics = new List<StatisticUpdate>
                {
                    new StatisticUpdate {
                        StatisticName = "Elo" + oldLeagueStatistic.ToString(),
                        Value = 0
                    }
                }
            };
            PlayFab.PlayFabClientAPI.UpdatePlayerStatistics(updatePlayerStatisticsRequest, delegate (PlayFab.ClientModels.UpdatePlayerStatisticsResult result)
            {
                Debug.Log("User statistics updated");
            }, delegate (PlayFab.PlayFabError error)
            {
                Debug.LogError(error.GenerateErrorReport());
            }, null, null);
        }
    }

    /// <summary>
    /// Clears IsConnecting and notifies listeners. When StandaloneInstance.IsGameEnded is set, a
    /// network-failure window is created right away and its Show is passed to
    /// LeanTween.delayedCall.
    /// </summary>
    private void OnLoginFailure(PlayFab.PlayFabError error)
    {
        Debug.LogWarning("Something went wrong with your first API call.  :(");
        Debug.LogError("Here's some debug information:");
        Debug.LogError(error.GenerateErrorReport());
        IsConnecting = false;
        if (OnNetOperationFail != null)
        {
            OnNetOperationFail();
        }
        if (StandaloneInstance.IsGameEnded)
        {
            LeanTween.delayedCall(InstancesManager.WindowsManager.CreateWindow(new FailNetworkStarter(null), null).View.Show, 1);
        }
    }

    /// <summary>
    /// Reads positions from the global Elo statistic, starting at startPos. curID is passed by
    /// value, so the wrappers keep this call's ID even after later requests increment it.
    /// </summary>
    public void GetLeaderBoard(int startPos, int numPos, Action<List<LeaderboardPositionInfo>> onLeaderboardLoad, Action onError, int timeout = 30)
    {
        curID++;
        requests.Add(new PlayfabRequest
        {
            ID = curID,
            OnError = onError,
            Time = DateTime.Now,
            Timeout = TimeSpan.FromSeconds(timeout)
        });
        PlayFab.PlayFabClientAPI.GetLeaderboard(new PlayFab.ClientModels.GetLeaderboardRequest
        {
            StartPosition = startPos,
            MaxResultsCount = numPos,
            StatisticName = "Elo"
        }, ResultRequest(curID, delegate (PlayFab.ClientModels.GetLeaderboardResult e)
        {
            onLeaderboardResult(e, onLeaderboardLoad);
        }), ErrorRequest(curID, onError), null, null);
    }

    /// <summary>
    /// Maps each PlayFab entry to a LeaderboardPositionInfo in the order returned.
    /// </summary>
    private void onLeaderboardResult(PlayFab.ClientModels.GetLeaderboardResult res, Action<List<LeaderboardPositionInfo>> onLeaderboardLoad)
    {
        List<LeaderboardPositionInfo> list = new List<LeaderboardPositionInfo>();
        for (int i = 0; i < res.Leaderboard.Count; i++)
        {
            list.Add(new LeaderboardPositionInfo
            {
                PlayFabId = res.Leaderboard[i].PlayFabId,
                Name = res.Leaderboard[i].DisplayName,
                Elo = res.Leaderboard[i].StatValue,
                Pos = res.Leaderboard[i].Position
            });
        }
        onLeaderboardLoad(list);
    }

    /// <summary>
    /// Reply wrapper: forwards the result only if the request is still pending, removing it first
    /// so a later timeout cannot also fire its error.
    /// </summary>
    private Action<T> ResultRequest<T>(int requestID, Action<T> onResult)
    {
        return delegate (T e)
        {
            PlayfabRequest playfabRequest = requests.Find((PlayfabRequest x) => x.ID == requestID);
            if (playfabRequest != null)
            {
                requests.Remove(playfabRequest);
                onResult(e);
            }
        };
    }

    /// <summary>
    /// Error wrapper: calls onError only while the request is pending, but logs the PlayFab error
    /// every time, even after a timeout has already reported it.
    /// </summary>
    private Action<PlayFab.PlayFabError> ErrorRequest(int requestID, Action onError)
    {
        return delegate (PlayFab.PlayFabError e)
        {
            PlayfabRequest playfabRequest = requests.Find((PlayfabRequest x) => x.ID == requestID);
            if (playfabRequest != null)
            {
                requests.Remove(playfabRequest);
                onError();
            }
            OnApiCallError(e);
        };
    }

    /// <summary>
    /// Builds one log entry from the HTTP code, the error code and message, and one line per
    /// error-detail pair using that pair's ToString.
    /// </summary>
    private void OnApiCallError(PlayFab.PlayFabError error)
    {
        string httpCode = string.Format("HTTP:{0}", error.HttpCode);
        string errorText = string.Format("ERROR:{0} -- {1}", error.Error, error.ErrorMessage);
        string details = string.Empty;
        if (error.ErrorDetails != null)
        {
            foreach (KeyValuePair<string, List<string>> errorDetail in error.ErrorDetails)
            {
                details += string.Format("{0} \n", errorDetail.ToString());
            }
        }
        Debug.LogError(string.Format("{0}\n {1}\n {2}\n", httpCode, errorText, details));
    }

    /// <summary>
    /// Fetches all title data; onGetTitleData parses the reply before onNetSettingsLoad runs.
    /// </summary>
    public void GetNetSettings(Action<NetSettings> onNetSettingsLoad, Action onError, int timeout = 30)
    {
        curID++;
        requests.Add(new PlayfabRequest
        {
            ID = curID,
            OnError = onError,
            Time = DateTime.Now,
            Timeout = TimeSpan.FromSeconds(timeout)
        });
        PlayFab.PlayFabClientAPI.GetTitleData(new PlayFab.ClientModels.GetTitleDataRequest(), ResultRequest(curID, delegate (PlayFab.ClientModels.GetTitleDataResult e)
        {
            onGetTitleData(e, onNetSettingsLoad);
        }), ErrorRequest(curID, onError), null, null);
    }

    /// <summary>
    /// Every listed key must be present, since the dictionary indexer throws on a missing key.
    /// Numbers and dates are parsed with Convert, and the weekly reset time is converted to UTC.
    /// Leagues is deserialized from JSON.
    /// </summary>
    private void onGetTitleData(PlayFab.ClientModels.GetTitleDataResult res, Action<NetSettings> onNetSettingsLoad)
    {
        NetSettings netSettings = new NetSettings
        {
            WeeklyPvPRewardResetDayOfTime = Convert.ToDateTime(res.Data["WeeklyPvPRewardResetDayOfTime"]).ToUniversalTime(),
            SubLeagueCount = Convert.ToInt32(res.Data["SubLeagueCount"]),
            StartElo = Convert.ToInt32(res.Data["startElo"]),
            EloStep = Convert.ToInt32(res.Data["eloStep"]),
            LeaguePlayers = Convert.ToInt32(res.Data["LeaguePlayers"]),
            Leagues = Newtonsoft.Json.JsonConvert.DeserializeObject<List<NetSettingsModel.League>>(res.Data["Leagues"]),
            HoursInc = Convert.ToInt32(res.Data["HoursInc"])
        };
        // PreviousResets arrives as a JSON array of date strings, each converted with
        // Convert.ToDateTime.
        List<string> previousResets = Newtonsoft.Json.JsonConvert.DeserializeObject<List<string>>(res.Data["PreviousResets"]);
        netSettings.PreviousResets = new List<DateTime>();
        for (int i = 0; i < previousResets.Count; i++)
        {
            netSettings.PreviousResets.Add(Convert.ToDateTime(previousResets[i]));
        }
        onNetSettingsLoad(netSettings);
    }

    /// <summary>
    /// Asks for one entry around the player on the global Elo statistic, which is the player's own
    /// row.
    /// </summary>
    public void GetPlayerStatistic(Action<LeaderboardPositionInfo> onPlayerStatisticLoad, Action onError, int timeout = 30)
    {
        curID++;
        requests.Add(new PlayfabRequest
        {
            ID = curID,
            OnError = onError,
            Time = DateTime.Now,
            Timeout = TimeSpan.FromSeconds(timeout)
        });
        PlayFab.PlayFabClientAPI.GetLeaderboardAroundPlayer(new PlayFab.ClientModels.GetLeaderboardAroundPlayerRequest
        {
            MaxResultsCount = 1,
            StatisticName = "Elo"
        }, ResultRequest(curID, delegate (PlayFab.ClientModels.GetLeaderboardAroundPlayerResult e)
        {
            onGetPlayerStatisticResult(e, onPlayerStatisticLoad);
        }), ErrorRequest(curID, onError), null, null);
    }

    /// <summary>
    /// Reads only the first entry and sets no name.
    /// </summary>
    private void onGetPlayerStatisticResult(PlayFab.ClientModels.GetLeaderboardAroundPlayerResult res, Action<LeaderboardPositionInfo> onPlayerStatisticLoad)
    {
        onPlayerStatisticLoad(new LeaderboardPositionInfo
        {
            PlayFabId = res.Leaderboard[0].PlayFabId,
            Elo = res.Leaderboard[0].StatValue,
            Pos = res.Leaderboard[0].Position
        });
    }

    /// <summary>
    /// Reads the top LeaguePlayers rows of the current league's statistic. Its name uses the same
    /// suffix OnEloChanged writes: StartElo / EloStep plus the season's best step. NetSettings must
    /// already be loaded.
    /// </summary>
    public void GetLeagueLeaderBoard(Action<List<LeaderboardPositionInfo>> onLeagueLeaderboardLoad, Action onError, int timeout = 30)
    {
        curID++;
        requests.Add(new PlayfabRequest
        {
            ID = curID,
            OnError = onError,
            Time = DateTime.Now,
            Timeout = TimeSpan.FromSeconds(timeout)
        });
        PlayFab.PlayFabClientAPI.GetLeaderboard(new PlayFab.ClientModels.GetLeaderboardRequest
        {
            StartPosition = 0,
            MaxResultsCount = NetSettings.LeaguePlayers,
            StatisticName = "Elo" + (NetSettings.StartElo / NetSettings.EloStep + PlayerController.Instance.PlayerInfo.BestLeagueInThisSeason).ToString()
        }, ResultRequest(curID, delegate (PlayFab.ClientModels.GetLeaderboardResult e)
        {
            onLeagueLeaderboardResult(e, onLeagueLeaderboardLoad);
        }), ErrorRequest(curID, onError), null, null);
    }

    private void onLeagueLeaderboardResult(PlayFab.ClientModels.GetLeaderboardResult res, Action<List<LeaderboardPositionInfo>> onLeagueLeaderboardLoad)
    {
        List<LeaderboardPositionInfo> list = new List<LeaderboardPositionInfo>();
        for (int i = 0; i < res.Leaderboard.Count; i++)
        {
            list.Add(new LeaderboardPositionInfo
            {
                PlayFabId = res.Leaderboard[i].PlayFabId,
                Name = res.Leaderboard[i].DisplayName,
                Elo = res.Leaderboard[i].StatValue,
                Pos = res.Leaderboard[i].Position
            });
        }
        onLeagueLeaderboardLoad(list);
    }

    /// <summary>
    /// Fetches the player's own row on that same league statistic.
    /// </summary>
    public void GetLeaguePlayerStatistic(Action<LeaderboardPositionInfo> onLeaguePlayerStatisticLoad, Action onError, int timeout = 30)
    {
        curID++;
        requests.Add(new PlayfabRequest
        {
            ID = curID,
            OnError = onError,
            Time = DateTime.Now,
            Timeout = TimeSpan.FromSeconds(timeout)
        });
        PlayFab.PlayFabClientAPI.GetLeaderboardAroundPlayer(new PlayFab.ClientModels.GetLeaderboardAroundPlayerRequest
        {
            MaxResultsCount = 1,
            StatisticName = "Elo" + (NetSettings.StartElo / NetSettings.EloStep + PlayerController.Instance.PlayerInfo.BestLeagueInThisSeason).ToString()
        }, ResultRequest(curID, delegate (PlayFab.ClientModels.GetLeaderboardAroundPlayerResult e)
        {
            onGetLeaguePlayerStatisticResult(e, onLeaguePlayerStatisticLoad);
        }), ErrorRequest(curID, onError), null, null);
    }

    private void onGetLeaguePlayerStatisticResult(PlayFab.ClientModels.GetLeaderboardAroundPlayerResult res, Action<LeaderboardPositionInfo> onLeaguePlayerStatisticLoad)
    {
        onLeaguePlayerStatisticLoad(new LeaderboardPositionInfo
        {
            PlayFabId = res.Leaderboard[0].PlayFabId,
            Elo = res.Leaderboard[0].StatValue,
            Pos = res.Leaderboard[0].Position
        });
    }
}
