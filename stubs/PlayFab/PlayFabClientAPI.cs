// Stand-in for the PlayFab client SDK (the game's server): players, statistics and leaderboards kept in PlayFabServer.json in the data folder (beside the save; read at a launch's first call, written on each change), title data read from PlayFabTitleData.json beside the program; replies come on a later frame; an offline device gets errors.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PlayFab.ClientModels;

namespace PlayFab
{
    /// <summary>
    /// These codes are numbered from 0 here, but the SDK's enum has far more codes with fixed
    /// numbers (AccountNotFound is 1001), so casting a code to int gives other values than the live
    /// service would.
    /// </summary>
    public enum PlayFabErrorCode
    {
        Unknown,
        AccountNotFound,
        NotAuthenticated,
        InvalidParams,
        ServiceUnavailable
    }

    public class PlayFabError
    {
        public int HttpCode;
        public PlayFabErrorCode Error;
        public string ErrorMessage;
        public Dictionary<string, List<string>> ErrorDetails;

        public string GenerateErrorReport()
        {
            return ErrorMessage + (ErrorDetails == null ? string.Empty
                : string.Concat(ErrorDetails.Select(d => "\n" + d.Key + ": " + string.Join(", ", d.Value))));
        }
    }

    public static class PlayFabClientAPI
    {
        class Player
        {
            public string Id;
            /// <summary>
            /// Nothing in this class sets it, so leaderboard rows show null unless the server file
            /// already holds a name.
            /// </summary>
            public string DisplayName;
            public readonly Dictionary<string, int> Stats = new Dictionary<string, int>();
        }

        static Dictionary<string, Player> players;
        static Player current;

        // A new world is a new launch: the server is read again from its file.
        static PlayFabClientAPI() { UnityEngine.EngineHost.OnReset += () => { players = null; current = null; }; }

        static string ServerFile { get { return Path.Combine(UnityEngine.Application.persistentDataPath, "PlayFabServer.json"); } }

        static Dictionary<string, Player> byDevice
        {
            get
            {
                if (players == null)
                    players = File.Exists(ServerFile) ? JsonConvert.DeserializeObject<Dictionary<string, Player>>(File.ReadAllText(ServerFile)) : new Dictionary<string, Player>();
                return players;
            }
        }

        static void Store()
        {
            Directory.CreateDirectory(UnityEngine.Application.persistentDataPath);
            File.WriteAllText(ServerFile, JsonConvert.SerializeObject(byDevice, Formatting.Indented));
        }

        static readonly string TitleDataPath = Path.Combine(AppContext.BaseDirectory, "PlayFabTitleData.json");

        /// <summary>
        /// customData and extraHeaders are ignored, whereas the SDK hands customData back on the
        /// result as CustomData, a field these models lack.
        /// </summary>
        public static void LoginWithAndroidDeviceID(LoginWithAndroidDeviceIDRequest request, Action<LoginResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            if (!Reachable(errorCallback))
                return;
            Player p;
            string device = request.AndroidDeviceId ?? string.Empty;
            if (!byDevice.TryGetValue(device, out p) && request.CreateAccount == true)
            {
                // Ids count up in order of creation, the first being 0000000000000001, while the
                // live service assigns its own ids.
                byDevice[device] = p = new Player { Id = (byDevice.Count + 1).ToString("X16") };
                Store();
            }
            if (p == null)
            {
                Fail(errorCallback, 400, PlayFabErrorCode.AccountNotFound, "User not found");
                return;
            }
            current = p;
            Reply(resultCallback, new LoginResult { PlayFabId = p.Id });
        }

        public static void GetTitleData(GetTitleDataRequest request, Action<GetTitleDataResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            if (!LoggedIn(errorCallback))
                return;
            // Values are strings, as PlayFab stores them; a JSON object or array in the file is kept as its JSON text.
            var data = new Dictionary<string, string>();
            JObject title;
            using (var file = new JsonTextReader(File.OpenText(TitleDataPath)) { DateParseHandling = DateParseHandling.None })
                title = JObject.Load(file);
            foreach (var prop in title.Properties())
                data[prop.Name] = prop.Value.Type == JTokenType.String ? (string)prop.Value : prop.Value.ToString(Formatting.None);
            // The server's weekly job moves the reset date on by whole weeks once it has passed.
            string reset;
            if (data.TryGetValue("WeeklyPvPRewardResetDayOfTime", out reset))
            {
                var date = DateTime.Parse(reset, null, System.Globalization.DateTimeStyles.AdjustToUniversal);
                while (date < DateTime.UtcNow)
                    date = date.AddDays(7);
                data["WeeklyPvPRewardResetDayOfTime"] = date.ToString("yyyy-MM-ddTHH:mm:ssZ");
            }
            Reply(resultCallback, new GetTitleDataResult { Data = data });
        }

        public static void UpdatePlayerStatistics(UpdatePlayerStatisticsRequest request, Action<UpdatePlayerStatisticsResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            if (!LoggedIn(errorCallback))
                return;
            foreach (var s in request.Statistics)
                current.Stats[s.StatisticName] = s.Value;
            Store();
            Reply(resultCallback, new UpdatePlayerStatisticsResult());
        }

        public static void GetLeaderboard(GetLeaderboardRequest request, Action<GetLeaderboardResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            if (!LoggedIn(errorCallback))
                return;
            var rows = Rows(Ranked(request.StatisticName), request.StatisticName, request.StartPosition, request.MaxResultsCount ?? 10);
            Reply(resultCallback, new GetLeaderboardResult { Leaderboard = rows });
        }

        // The caller's own row is there with 0 while they have not sent the statistic.
        public static void GetLeaderboardAroundPlayer(GetLeaderboardAroundPlayerRequest request, Action<GetLeaderboardAroundPlayerResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            if (!LoggedIn(errorCallback))
                return;
            var ranked = Ranked(request.StatisticName);
            if (!ranked.Contains(current))
                ranked.Add(current);
            int count = request.MaxResultsCount ?? 10;
            int start = Math.Max(0, Math.Min(ranked.IndexOf(current) - (count - 1) / 2, ranked.Count - count));
            Reply(resultCallback, new GetLeaderboardAroundPlayerResult { Leaderboard = Rows(ranked, request.StatisticName, start, count) });
        }

        // The players who sent the statistic, best first.
        static List<Player> Ranked(string statistic)
        {
            return byDevice.Values.Where(p => p.Stats.ContainsKey(statistic))
                .OrderByDescending(p => p.Stats[statistic]).ThenBy(p => p.Id).ToList();
        }

        // Positions are counted from 0.
        static List<PlayerLeaderboardEntry> Rows(List<Player> ranked, string statistic, int start, int count)
        {
            return ranked.Skip(start).Take(count).Select((p, i) => new PlayerLeaderboardEntry
            {
                PlayFabId = p.Id,
                DisplayName = p.DisplayName,
                Position = start + i,
                StatValue = p.Stats.TryGetValue(statistic, out int v) ? v : 0
            }).ToList();
        }

        static bool LoggedIn(Action<PlayFabError> errorCallback)
        {
            if (!Reachable(errorCallback))
                return false;
            if (current == null)
                Fail(errorCallback, 401, PlayFabErrorCode.NotAuthenticated, "Must be logged in to call this method");
            return current != null;
        }

        // A device with no network (Application.internetReachability) reaches no server.
        static bool Reachable(Action<PlayFabError> errorCallback)
        {
            if (UnityEngine.Application.internetReachability != UnityEngine.NetworkReachability.NotReachable)
                return true;
            Fail(errorCallback, 0, PlayFabErrorCode.ServiceUnavailable, "Cannot reach the server");
            return false;
        }

        static void Reply<T>(Action<T> callback, T result)
        {
            ServiceCallbacks.Later(() =>
            {
                if (callback != null)
                    callback(result);
            });
        }

        static void Fail(Action<PlayFabError> callback, int httpCode, PlayFabErrorCode code, string message)
        {
            Reply(callback, new PlayFabError { HttpCode = httpCode, Error = code, ErrorMessage = message });
        }
    }
}
