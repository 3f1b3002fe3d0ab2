/*
 * Runs matchmaking for online matches on top of Unity's NetworkManager and reports each stage
 * through events. ProcessNewNetGame starts either a search or the bot path. The matchmaker
 * callbacks record the current match ID. StopHostClbk tears everything down, and goes through
 * OnDestroyMatch when a match exists. OnServerAddPlayer starts the game once two networked objects
 * exist, and any disconnect raises OnDropConnectionEvent before tearing down.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.Match;
using UnityEngine.Networking.Types;
using System.Collections;
using System;
using System.Collections.Generic;

public class NinjaNetworkManager : NetworkManager
{
    public static NinjaNetworkManager instance = null;

    public float waitForClientMatches;
    public float waitForServerMatchesMin;
    public float waitForServerMatchesMax;
    /// <summary>
    /// The fraction of the player's Elo by which a listed match's average may differ: 0.15 with Elo
    /// 1000 accepts averages from 850 to 1150.
    /// </summary>
    public float maxEloDifference = 0.15f;

    [HideInInspector]
    public bool isMatchmaking = false;
    bool joiningMatch = false;
    /// <summary>
    /// Nonzero while a created or joined match is held. StopHostClbk uses it to choose between
    /// destroying the match and stopping directly.
    /// </summary>
    protected ulong _currentMatchID;
    /// <summary>
    /// These request handles are kept so that StopHostClbk can stop pending matchmaker requests;
    /// each callback clears its own handle when it fires.
    /// </summary>
    protected Coroutine createMatchCoroutine = null;
    protected Coroutine joinMatchCoroutine = null;
    protected Coroutine listMatchCoroutine = null;

    public event Action OnMatchMakerStart;
    public event Action OnMatchMakerStartFailed;
    public event Action OnMatchMakerNotFound;
    public event Action OnMatchMakerStop;
    public event Action OnDropConnectionEvent;
    public event Action OnServerStartGame;

    [NonSerialized]
    public static bool IsCreated = false;

    /// <summary>
    /// Set by StartWithBot so that the next OnDestroyMatch raises OnMatchMakerNotFound instead of
    /// OnMatchMakerStop, and then cleared.
    /// </summary>
    bool serverNotFoundInTime = false;

    public string BotName = string.Empty;

    public static NinjaNetworkManager Instance
    {
        get { return instance; }
    }

    public static new NinjaNetworkManager Singleton
    {
        // Shadows the base singleton with a typed one, which is null if the active NetworkManager
        // is of another type.
        get { return NetworkManager.singleton as NinjaNetworkManager; }
    }

    void Start()
    {
        // Instance is set only from Start onward and is cleared again in OnDestroy.
        instance = this;
        IsCreated = true;
    }

    /// <summary>
    /// Stops every coroutine on this component and clears the stored handles. When a match is held,
    /// the matchmaker destroys it and OnDestroyMatch finishes the teardown later. Otherwise the
    /// matchmaker stops and OnMatchMakerStop fires at once.
    /// </summary>
    public void StopHostClbk()
    {
        StopAllCoroutines();
        if(createMatchCoroutine != null)
        { 
            StopCoroutine(createMatchCoroutine);
            createMatchCoroutine = null;
        }
        if(joinMatchCoroutine != null)
        { 
            StopCoroutine(joinMatchCoroutine);
            joinMatchCoroutine = null;
        }
        if(listMatchCoroutine != null)
        { 
            StopCoroutine(listMatchCoroutine);
            listMatchCoroutine = null;
        }
        if (_currentMatchID != 0 && matchMaker)
            matchMaker.DestroyMatch((NetworkID)_currentMatchID, 0, OnDestroyMatch);
        else
        {
            StopMatchMaker();
            if (OnMatchMakerStop != null)
                OnMatchMakerStop();
        }
    }

    public override void OnMatchCreate(bool success, string extendedInfo, MatchInfo matchInfo)
    {
        Debug.Log("OnMatchCreate " + success);
        if (!success)
            Debug.Log(extendedInfo);
        // The create request has finished, so its handle is cleared before any failure handling
        // calls StopHostClbk.
        createMatchCoroutine = null;
        base.OnMatchCreate(success, extendedInfo, matchInfo);
        if (success)
        {
            _currentMatchID = (System.UInt64)matchInfo.networkId;
            isMatchmaking = true;
        }
        else
        {
            // When no match ID is held, the teardown raises OnMatchMakerStop before
            // OnMatchMakerStartFailed fires here.
            StopHostClbk();
            if (OnMatchMakerStartFailed != null)
                OnMatchMakerStartFailed();
        }
    }

    public override void OnMatchJoined(bool success, string extendedInfo, MatchInfo matchInfo)
    {
        Debug.Log("OnMatchJoined " + success);
        joinMatchCoroutine = null;
        base.OnMatchJoined(success, extendedInfo, matchInfo);
        if (success)
        {
            _currentMatchID = (System.UInt64)matchInfo.networkId;
            isMatchmaking = true;
        }
        else
        {
            StopHostClbk();
            if (OnMatchMakerStartFailed != null)
                OnMatchMakerStartFailed();
        }
    }

    public override void OnDestroyMatch(bool success, string extendedInfo)
    {
        base.OnDestroyMatch(success, extendedInfo);
        // This is the common end of teardown. It stops whichever of host and client is active and
        // resets the match state before one of the two end events fires.
        StopMatchMaker();
        if(NetworkServer.active)
            StopHost();
        if(NetworkClient.active)
            StopClient();
        _currentMatchID = 0;
        isMatchmaking = false;
        if (serverNotFoundInTime)
        {
            serverNotFoundInTime = false;
            if (OnMatchMakerNotFound != null)
                OnMatchMakerNotFound();
        }
        else
        {
            if (OnMatchMakerStop != null)
                OnMatchMakerStop();
        }
    }

    public override void OnServerAddPlayer(NetworkConnection conn, short playerControllerId)
    {
        base.OnServerAddPlayer(conn, playerControllerId);

        // The game starts once the server holds two networked objects. Each of them is expected to
        // carry a NetPlayer, whose CallCmd_StartInitGame is called.
        if(NetworkServer.objects.Count >= 2)
        {
            foreach (KeyValuePair<NetworkInstanceId, NetworkIdentity> p in NetworkServer.objects)
                p.Value.GetComponent<NetPlayer>().CallCmd_StartInitGame();

            if (OnServerStartGame != null)
                OnServerStartGame();
        } 
    }

    public DateTime StartTime;

    public void ProcessNewNetGame(bool withBot = false, string botName = "")
    {
        if (OnMatchMakerStart != null)
            OnMatchMakerStart();
        // StartTime records when this search began.
        StartTime = DateTime.Now;

        if (withBot)
            StartWithBot(botName);
        else
            StartCoroutine(ProcessMatch());
    }

    void StartWithBot(string botName)
    {
        // The bot path creates no match: it flags the search as not found and raises
        // OnMatchMakerStartFailed, leaving BotName set for listeners.
        serverNotFoundInTime = true;
        BotName = botName;
        if (OnMatchMakerStartFailed != null)
            OnMatchMakerStartFailed();
    }

    IEnumerator ProcessMatch()
    {
        yield return null;
    }

    public override void OnMatchList(bool success, string extendedInfo, List<MatchInfoSnapshot> matchList)
    {
        listMatchCoroutine = null;
        base.OnMatchList(success, extendedInfo, matchList);

        if (!success)
            return; 

        if (matchList == null || matchList.Count == 0)
            return; 

        // Only the first listed match is considered. It is joined only if its average Elo lies
        // within maxEloDifference of the player's; otherwise the handler returns without joining.
        MatchInfoSnapshot matchInfo = matchList[0];
        if (matchInfo.averageEloScore < PlayerController.Instance.PlayerInfo.EloScore * (1 - maxEloDifference)
            || matchInfo.averageEloScore > PlayerController.Instance.PlayerInfo.EloScore * (1 + maxEloDifference))
            return; 

        joiningMatch = true;
        // The player's Elo is passed as the client Elo score, and the returned coroutine is kept
        // so that StopHostClbk can stop the request.
        joinMatchCoroutine = matchMaker.JoinMatch(matchInfo.networkId, string.Empty, string.Empty, string.Empty, PlayerController.Instance.PlayerInfo.EloScore, 0, OnMatchJoined);
    }

    public override void OnDropConnection(bool success, string extendedInfo)
    {
        base.OnDropConnection(success, extendedInfo);
        // The drop event fires only when the matchmaker reports success.
        if(success)
            if(OnDropConnectionEvent != null)
                OnDropConnectionEvent();
    }

    public override void OnClientDisconnect(NetworkConnection conn)
    {
        base.OnClientDisconnect(conn);
        // When either side loses its connection, the drop event is raised first and then the whole
        // session is torn down.
        if (OnDropConnectionEvent != null)
            OnDropConnectionEvent();
        StopHostClbk();
    }

    public override void OnServerDisconnect(NetworkConnection conn)
    {
        base.OnServerDisconnect(conn);
        if (OnDropConnectionEvent != null)
            OnDropConnectionEvent();
        StopHostClbk();
    }

    void OnDestroy()
    {
        // Drops every event subscriber and the static instance when this component is destroyed.
        OnMatchMakerStart = null;
        OnMatchMakerStartFailed = null;
        OnMatchMakerNotFound = null;
        OnMatchMakerStop = null;
        OnDropConnectionEvent = null;
        OnServerStartGame = null;
        instance = null;
    }
}
