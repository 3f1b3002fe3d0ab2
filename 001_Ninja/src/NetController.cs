/*
 * Hooks a controller into the network manager's matchmaking events and sends game messages over
 * UNET. Start subscribes to matchmaking start. When matchmaking starts, it subscribes to drop and
 * matchmaking events, and a server game start removes the matchmaking ones. A drop, a stop or a
 * not-found result runs FailNetwork, which unsubscribes and destroys the stored player. Message
 * ids are offset by 47 on both send and register, so the two sides agree.
 */
using UnityEngine.Networking;
using UnityEngine;
using Ninja.NetMessages;

public class NetController : MonoBehaviourEx
{
    /// <summary>
    /// Static, set from OnNetPlayerCreated and destroyed in FailNetwork.
    /// </summary>
    protected static NetPlayer Player;
    protected static NetController instance;

    public static NetController Instance
    {
        get
        {
            return instance;
        }
    }

    protected override void Awake()
    {
        base.Awake();

        // The most recently awakened controller becomes the shared instance; OnDestroy sets it
        // back to null.
        instance = this;
    }

    // Use this for initialization
    void Start () {
        // If the manager is not created yet, subscription is attempted once more after one second,
        // with no further retry.
        if (NinjaNetworkManager.IsCreated)
            SubscribeNetworkManager();
        else LeanTween.delayedCall(gameObject, SubscribeNetworkManager, 1);
    }

    protected virtual void Resume()
    {
    }

    public static void SendNetMsg(NetMessage msg)
    {
        // A server needs at least two connections and sends to the one at index 1; a client sends
        // over its first client's connection. When neither is active, nothing is sent.
        if (NetworkServer.active && NetworkServer.connections.Count > 1)
        {
            SendNetMsgToConnection(NetworkServer.connections[1], msg);
        }
        else if (NetworkClient.active && NetworkClient.allClients.Count > 0)
        {
            SendNetMsgToConnection(NetworkClient.allClients[0].connection, msg);
        }
    }

    protected static void SendNetMsgToConnection(NetworkConnection connection, NetMessage msg)
    {
        // Messages to a missing or not-ready connection are dropped without notice.
        if (connection != null && connection.isReady)
        {
            // For example, enum value 3 goes out as id 50, matching the id RegisterHandler uses.
            var msgID = (short) (47 + (int) msg.msgID);
            connection.Send(msgID, msg);
        }
    }

    public static void RegisterHandler(NetMessagesTypes msgID, NetworkMessageDelegate action)
    {
        var id = (short) (47 + (int) msgID);

        // Precondition on a client: the manager singleton, its client and its connection must
        // exist, because nothing here checks them.
        if (NetworkServer.active)
            NetworkServer.RegisterHandler(id, action);
        else
            NetworkManager.singleton.client.connection.RegisterHandler(id, action);
    }

    public static void UnregisterHandler(NetMessagesTypes msgID)
    {
        var id = (short) (47 + (int) msgID);
        // The client branch checks each link in the chain, so this does nothing once the manager
        // or connection is gone.
        if (NetworkServer.active)
            NetworkServer.UnregisterHandler(id);
        else if (NetworkManager.singleton && NetworkManager.singleton.client != null &&
                 NetworkManager.singleton.client.connection != null)
            NetworkManager.singleton.client.connection.UnregisterHandler(id);
    }

    public void SubscribeNetworkManager()
    {
        // Remove-then-add keeps at most one handler per event if this runs again, and the other
        // subscribe methods follow the same pattern.
        NinjaNetworkManager.Instance.OnMatchMakerStart -= OnMatchMakerStart;
        NinjaNetworkManager.Instance.OnMatchMakerStart += OnMatchMakerStart;
    }

    public virtual void OnNetPlayerCreated(NetPlayer player)
    {
        Player = player;
    }

    protected virtual void OnMatchMakerStart()
    {
        // Drop handling is subscribed separately, so it stays active after OnServerStartGame
        // removes the matchmaking events.
        SubscribeNetworkFail();
        SubscribeMatchMakingEvents();
    }

    protected virtual void OnMatchMakerNotFound()
    {
        FailNetwork();
    }

    void SubscribeNetworkFail()
    {
        NinjaNetworkManager.Instance.OnDropConnectionEvent -= OnDropConnection;
        NinjaNetworkManager.Instance.OnDropConnectionEvent += OnDropConnection;
    }

    void SubscribeMatchMakingEvents()
    {
        NinjaNetworkManager.Instance.OnServerStartGame -= OnServerStartGame;
        NinjaNetworkManager.Instance.OnServerStartGame += OnServerStartGame;


        // Matchmaking stopping is handled as a dropped connection and leads to FailNetwork.
        NinjaNetworkManager.Instance.OnMatchMakerStop -= OnDropConnection;
        NinjaNetworkManager.Instance.OnMatchMakerStop += OnDropConnection;


        NinjaNetworkManager.Instance.OnMatchMakerStartFailed -= OnMatchMakerStartFailed;
        NinjaNetworkManager.Instance.OnMatchMakerStartFailed += OnMatchMakerStartFailed;


        NinjaNetworkManager.Instance.OnMatchMakerNotFound -= OnMatchMakerNotFound;
        NinjaNetworkManager.Instance.OnMatchMakerNotFound += OnMatchMakerNotFound;
    }

    protected virtual void OnServerStartGame()
    {
        // Once the game starts, only the drop handler stays subscribed.
        UnsubscribeMatchMakingEvents();
    }

    protected virtual void OnMatchMakerStartFailed()
    {
    }


    public virtual void SetPlayerInfo(NetPlayerInfo playerInfo)
    {
    }

    protected virtual void OnDropConnection()
    {
        FailNetwork();
    }

    protected virtual void FailNetwork()
    {
        FullUnsubscribe();
        // Unity's overloaded bool check skips a null or already destroyed player.
        if (Player)
            Destroy(Player);
    }

    private void UnsubscribeMatchMakingEvents()
    {
        if (NinjaNetworkManager.Instance != null)
        {
            NinjaNetworkManager.Instance.OnServerStartGame -= OnServerStartGame;
            NinjaNetworkManager.Instance.OnMatchMakerNotFound -= OnMatchMakerNotFound;
            NinjaNetworkManager.Instance.OnMatchMakerStartFailed -= OnMatchMakerStartFailed;
            NinjaNetworkManager.Instance.OnMatchMakerStop -= OnDropConnection;
        }
    }

    void FullUnsubscribe()
    {
        if (NinjaNetworkManager.Instance != null)
            NinjaNetworkManager.Singleton.OnDropConnectionEvent -= OnDropConnection;
        UnsubscribeMatchMakingEvents();
    }


    protected override void OnDestroy()
    {
        base.OnDestroy();

        FullUnsubscribe();
        // FailNetwork leaves OnMatchMakerStart subscribed, so a later matchmaking start
        // resubscribes everything; only destruction removes it.
        if (NinjaNetworkManager.Instance != null)
            NinjaNetworkManager.Singleton.OnMatchMakerStart -= OnMatchMakerStart;
        instance = null;
    }
}
