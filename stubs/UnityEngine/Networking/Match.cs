// Stand-in for UNet's matchmaker (NetworkMatch, MatchInfo, MatchInfoSnapshot, NetworkID): there is no matchmaking server, so every request answers "not found" on a later frame.
using System.Collections;

namespace UnityEngine.Networking.Types
{
    public enum NetworkID : ulong
    {
        Invalid = ulong.MaxValue
    }
}

namespace UnityEngine.Networking.Match
{
    using UnityEngine.Networking.Types;

    public class MatchInfo
    {
        public NetworkID networkId;
    }

    public class MatchInfoSnapshot
    {
        public NetworkID networkId;
        public int averageEloScore;
    }

    public class NetworkMatch : MonoBehaviour
    {
        public delegate void BasicResponseDelegate(bool success, string extendedInfo);
        public delegate void DataResponseDelegate<T>(bool success, string extendedInfo, T responseData);

        const string NotFound = "Match not found: no matchmaking server";

        /// <summary>
        /// Every argument but the callback is ignored; UNet's NetworkMatch sends them in a request
        /// to its matchmaking service.
        /// </summary>
        public Coroutine JoinMatch(NetworkID netId, string matchPassword, string publicClientAddress, string privateClientAddress,
            int eloScoreForClient, int requestDomain, DataResponseDelegate<MatchInfo> callback)
        {
            return StartCoroutine(Answer(() => callback(false, NotFound, null)));
        }

        public Coroutine DestroyMatch(NetworkID netId, int requestDomain, BasicResponseDelegate callback)
        {
            return StartCoroutine(Answer(() => callback(false, NotFound)));
        }

        static IEnumerator Answer(System.Action reply)
        {
            yield return null;
            reply();
        }
    }
}
