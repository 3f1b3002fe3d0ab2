/*
 * Exchanges player profile data and start signals between peers. Cmd_StartInitGame has the server
 * run Rpc_StartInitGame on clients, where only the local player collects its skin, name, level,
 * avatar and background and sends them back by command. The synced PlayerInfo hook passes the
 * other player's info to NetController. Ready and start commands are echoed to clients by RPC in
 * the same way.
 */
using UnityEngine.Networking;


public partial class NetPlayer : NetworkBehaviour
{
    [SyncVar(hook = "OnSetPlayerInfo")] public NetPlayerInfo PlayerInfo;


    public override void OnStartAuthority()
    {
        // Only the client with authority registers this player with the controller.
        name = "NetPlayerAuthority";
        NetController.Instance.OnNetPlayerCreated(this);
    }


    private void OnSetPlayerInfo(NetPlayerInfo playerInfo)
    {
        // The hook runs on each client copy, and the local player's own info is skipped so only
        // the remote player's info reaches the controller.
        if (isLocalPlayer)
            return;
        NetController.Instance.SetPlayerInfo(playerInfo);
    }


    [Command]
    void Cmd_SetPlayerInfo(NetPlayerInfo playerInfo)
    {
        PlayerInfo = playerInfo;
    }

    [Command]
    public void Cmd_StartInitGame()
    {
        Rpc_StartInitGame();
    }

    [ClientRpc]
    void Rpc_StartInitGame()
    {
        if (isLocalPlayer)
        {
            var settings = CurrentGameState.Instance.GetModel<SkinsSettingsModel>("Settings.SkinsSettings");
            var skinModel = PlayerController.Instance.GetCurrentSkinModel();
            var skinData = skinModel.GetData();

            var playerInfo = new NetPlayerInfo()
            {
                SkinId = PlayerController.Instance.PlayerInfo.CurrentSkinID,
                UsedSkinModifications = skinData.UsedSkinModifications.ToArray(),
                NickName = PlayerController.Instance.PlayerInfo.Name,
                Level = PlayerController.Instance.PlayerInfo.Level,
                AvatarSpriteName = PlayerController.Instance.PlayerInfo.Avatar,
                BackgroundPrefabName = settings.CurrentBackgroundPrefab.PrefabName
            };

            Cmd_SetPlayerInfo(playerInfo);
        }
    }



    [Command(channel = 0)]
    public void Cmd_ReadyStartGame(bool server)
    {
        Rpc_ReadyStartGame(server);
    }

    [ClientRpc]
    void Rpc_ReadyStartGame(bool server)
    {
        NetGameController.Instance.StartGame(server);
    }

    [Command(channel = 0)]
    public void Cmd_StartGame()
    {
        Rpc_StartGame();
    }

    [ClientRpc]
    void Rpc_StartGame()
    {
        GameTimeManager.SlowStart(PlayerController.Instance.PlayerInfo.Settings.SlowStartTime);
    }
}
