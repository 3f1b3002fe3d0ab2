// Stand-in for UNet's NetworkManager, NetworkServer, NetworkClient and NetworkConnection: no transport, so no connection ever opens and both sides stay inactive.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine.Networking.Match;

namespace UnityEngine.Networking
{
    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager singleton;

        public NetworkClient client;
        public NetworkMatch matchMaker;

        protected virtual void Awake()
        {
            // A later instance leaves the first as singleton and stays alive, and nothing is kept
            // across scene loads; by default, UNet's manager survives scene loads and destroys
            // duplicates.
            if (singleton == null)
                singleton = this;
        }

        public void StopMatchMaker()
        {
            if (matchMaker != null)
                Destroy(matchMaker);
            matchMaker = null;
        }

        public void StopHost()
        {
            NetworkServer.Shutdown();
            StopClient();
        }

        public void StopClient()
        {
            if (client != null)
                NetworkClient.allClients.Remove(client);
            client = null;
        }

        // A successful create or join would start the host or the client; the matchmaker here never succeeds.
        public virtual void OnMatchCreate(bool success, string extendedInfo, MatchInfo matchInfo)
        {
            if (!success)
                Debug.LogError("Create Failed: " + extendedInfo);
        }

        public virtual void OnMatchJoined(bool success, string extendedInfo, MatchInfo matchInfo)
        {
            if (!success)
                Debug.LogError("Join Failed: " + extendedInfo);
        }

        public virtual void OnMatchList(bool success, string extendedInfo, List<MatchInfoSnapshot> matchList)
        {
        }

        public virtual void OnDestroyMatch(bool success, string extendedInfo)
        {
        }

        public virtual void OnDropConnection(bool success, string extendedInfo)
        {
        }

        public virtual void OnServerAddPlayer(NetworkConnection conn, short playerControllerId)
        {
        }

        public virtual void OnClientDisconnect(NetworkConnection conn)
        {
            StopClient();
        }

        public virtual void OnServerDisconnect(NetworkConnection conn)
        {
        }
    }

    public static class NetworkServer
    {
        static readonly List<NetworkConnection> connectionList = new List<NetworkConnection>();
        static readonly Dictionary<short, NetworkMessageDelegate> handlers = new Dictionary<short, NetworkMessageDelegate>();

        /// <summary>
        /// Nothing here sets this to true, as no server starts; in UNet it turns true once the
        /// server listens.
        /// </summary>
        public static bool active { get; private set; }
        public static ReadOnlyCollection<NetworkConnection> connections { get { return connectionList.AsReadOnly(); } }
        public static readonly Dictionary<NetworkInstanceId, NetworkIdentity> objects = new Dictionary<NetworkInstanceId, NetworkIdentity>();

        /// <summary>
        /// Handlers are stored but never called, since no message ever arrives.
        /// </summary>
        public static void RegisterHandler(short msgType, NetworkMessageDelegate handler)
        {
            handlers[msgType] = handler;
        }

        public static void UnregisterHandler(short msgType)
        {
            handlers.Remove(msgType);
        }

        internal static void Shutdown()
        {
            active = false;
            connectionList.Clear();
            objects.Clear();
            handlers.Clear();
        }
    }

    public class NetworkClient
    {
        public static readonly List<NetworkClient> allClients = new List<NetworkClient>();

        public static bool active { get; private set; }

        public NetworkConnection connection;
    }

    public class NetworkConnection
    {
        readonly Dictionary<short, NetworkMessageDelegate> handlers = new Dictionary<short, NetworkMessageDelegate>();

        // Ready once a peer has connected, which never happens without a transport.
        public bool isReady;

        public void RegisterHandler(short msgType, NetworkMessageDelegate handler)
        {
            handlers[msgType] = handler;
        }

        public void UnregisterHandler(short msgType)
        {
            handlers.Remove(msgType);
        }

        public bool Send(short msgType, MessageBase msg)
        {
            // No transport here: the message is written, then dropped as on a connection that has gone.
            msg.Serialize(new NetworkWriter());
            return false;
        }
    }
}
