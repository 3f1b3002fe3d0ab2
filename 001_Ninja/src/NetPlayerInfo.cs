/// <summary>
/// What a peer shows of its player; a struct because NetPlayer keeps it in a SyncVar.
/// </summary>
public struct NetPlayerInfo
{
    public string SkinId;
    public string[] UsedSkinModifications;
    public string NickName;
    public int Level;
    public string AvatarSpriteName;
    public string BackgroundPrefabName;
}
