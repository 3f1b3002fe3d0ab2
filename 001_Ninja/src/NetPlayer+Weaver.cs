/// <summary>
/// The command senders that UNet's weaver generated for NetPlayer. With no connection every
/// player is its own host, so each runs its command at once, as the host's copy does.
/// </summary>
public partial class NetPlayer
{
    public void CallCmd_StartInitGame()
    {
        Cmd_StartInitGame();
    }

    public void CallCmd_StartGame()
    {
        Cmd_StartGame();
    }

    public void CallCmd_ReadyStartGame(bool server)
    {
        Cmd_ReadyStartGame(server);
    }
}
