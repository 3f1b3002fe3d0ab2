using UnityEngine;

/// <summary>
/// The hero preview of the lobby and the results window (the skin button is wired to its
/// window's handler): the current skin's skeleton with its used modifications, kept up to date
/// while the player changes skin.
/// </summary>
public class LobbyChooseSkin : MonoBehaviourEx
{
    public UISpineWidget skeletonWidget;

    public void Init()
    {
        // Removed first, so a second Init does not subscribe twice.
        PlayerController.Instance.PlayerInfo.OnSkinChanged -= UpdateSkin;
        PlayerController.Instance.PlayerInfo.OnSkinChanged += UpdateSkin;
        UpdateSkin();
    }

    public void DeInit()
    {
        PlayerController.Instance.PlayerInfo.OnSkinChanged -= UpdateSkin;
    }

    void UpdateSkin()
    {
        SkinModel skin = PlayerController.Instance.GetCurrentSkinModel();
        skeletonWidget.skeletonDataAsset = ElementsFactory.Instance.GetHeroSkeletonAnimationDataAsset(skin.HeroPrefab);
        skeletonWidget.Initialize(true);
        skeletonWidget.ReInit();
        HeroSkinerModification.SetModifications(skeletonWidget, skin);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        DeInit();
    }
}
