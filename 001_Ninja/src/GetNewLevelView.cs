/*
 * Shows the level-up reward window and grants its prizes on close, one window per level gained.
 * GetNewLevelStarter names the window and hands it LevelsCount through SetupModels; Init reads
 * that value. Init builds the first gained level's prizes at zero scale. It then animates the rays
 * and the player info, and PrizeTweens grows the prizes, the take button, any skin unlocked at
 * this level, and a PvP unlock marker. CloseSingle adds the prizes to the inventory and logs
 * analytics. If more levels remain, it opens the next window with one fewer level; the last close
 * raises OnChainClose.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Spine.Unity;
using DevToDev;

/// <summary>
/// Builds the "GetNewLevelWindow" in the "Prize" group for a given number of gained levels.
/// </summary>
public class GetNewLevelStarter : IWindowStarter {
    private int levelsCount;

    public GetNewLevelStarter(int levelsCount = 1) {
        this.levelsCount = levelsCount;
    }

    public string GetGroup() {
        return "Prize";
    }

    public string GetName() {
        return "GetNewLevelWindow";
    }

    /// <summary>
    /// The cast assumes the window manager created a GetNewLevelView.
    /// </summary>
    public void SetupModels(ViewController viewController) {
        (viewController as GetNewLevelView).LevelsCount = levelsCount;
    }
}

public class GetNewLevelView : ViewController {
    /// <summary>
    /// Raised only by the last window in a chain of level-up windows.
    /// </summary>
    public static event Action OnChainClose;

    public PlayerInfoWidget PlayerInfoWidget;

    public UILabel YourPrizeLabel;
    public GameObject PrizeTemplate;
    public GameObject chestTemplate;
    public GameObject PrizeGetButton;
    public UISpineWidget RaysSpineWidget;
    public UIGrid prizeGrid;
    public UISpineWidget prizeSkin;
    public GameObject pvpUnlock;

    [NonSerialized]
    public int LevelsCount;

    public SkeletonDataAsset simpleChestDataAsset;
    public SkeletonDataAsset rareChestDataAsset;
    public SkeletonDataAsset legendaryChestDataAsset;

    /// <summary>
    /// The level whose prizes this window shows. It is computed in Init from the player's current
    /// level and LevelsCount.
    /// </summary>
    private int level;
    /// <summary>
    /// Every prize model added to the grid. CloseSingle grants each one.
    /// </summary>
    private List<ItemModel> prizes = new List<ItemModel>();
    /// <summary>
    /// A skin unlocked by reaching this level, found in PrizeTweens. It is granted on close when
    /// set.
    /// </summary>
    private ItemModel prizeSkinModel;

    public List<ItemModel> Prizes {
        get { return prizes; }
    }

    public override void Init() {
        base.Init();

        // Keeps this window drawn above tutorial blockers that appear while it is open.
        TutorialArrowWindow.OnBlockerUsed += MakeOnTopOfTutorials;

        if(BlurController.IsEnabled) {
            BlurController.HideBlur(true);
            OnWindowClosed += RestoreBlur;
        }
        // Example: at player level 7 with 3 levels gained, this window shows level 5. The chained
        // windows then show 6 and 7, as LevelsCount drops to 2 and then 1.
        level = PlayerController.Instance.PlayerInfo.Level - LevelsCount + 1;
        PlayerInfoWidget.Init(LevelsCount);
        // The label, prizes and button start hidden or small so PrizeTweens can animate them in.
        YourPrizeLabel.transform.localScale = Vector3.zero;
        this.PrizeTemplate.transform.localScale = Vector3.zero;
        this.PrizeTemplate.gameObject.SetActive(false);

        this.PrizeGetButton.transform.localScale = Vector3.one * 0.5f;
        this.PrizeGetButton.UIWidget().alpha = 0;

        var levelPrizesSettings = PlayerController.Instance.PlayerInfo.LevelSettings;
        var prizesForLevel = levelPrizesSettings.GetPrizesForLevel(level);
        for(int i = 0; i < prizesForLevel.Count; i++) {
            AddPrize(prizesForLevel[i]);
        }

        // The rays fade in over 1 s while the player info scales up over 0.5 s. The prize
        // animations start only when that scale-up completes.
        LeanTween.cancel(this.RaysSpineWidget.gameObject);
        this.RaysSpineWidget.alpha = 0f;
        LeanTween.alphaWidget(this.RaysSpineWidget, 1f, 1f);

        LeanTween.cancel(PlayerInfoWidget.gameObject);
        PlayerInfoWidget.transform.localScale = Vector3.zero;
        LeanTween.scale(PlayerInfoWidget.gameObject, Vector3.one, 0.5f).setEaseOutExpo().setOnComplete(PrizeTweens);
    }

    /// <summary>
    /// The panel goes one step above the blocker's depth and updates at once, so it draws on top
    /// without waiting a frame.
    /// </summary>
    private void MakeOnTopOfTutorials(int depth) {
        UIPanel.depth = depth + 1;
        UIPanel.Update();
    }

    /// <summary>
    /// The model is recorded for granting, and a grid item is built by type: a chest animation, a
    /// hero skeleton showing a skin modification, or a plain sprite for everything else.
    /// </summary>
    public void AddPrize(ItemModel newPrize) {
        prizes.Add(newPrize);
        GameObject prize = null;
        if(newPrize.Type == ItemModel.ItemType.Chest) {
            prize = GameObject.Instantiate(chestTemplate);
            var spineWidget = prize.GetComponent<UISpineWidget>();
            ChestPanelItem.InitSpineWidget(spineWidget, newPrize, simpleChestDataAsset, rareChestDataAsset, legendaryChestDataAsset);
        }
        else if(newPrize.Type == ItemModel.ItemType.SkinModification) {
            prize = GameObject.Instantiate(prizeSkin.gameObject);
            // The skin's hero skeleton loops "animation". The body, head, face and weapon slots
            // are cleared to their empty attachments, and only the modified element's slot gets
            // the modification's sprite.
            var modification = newPrize as SkinModificationModel;
            var spineWidget = prize.GetComponent<UISpineWidget>();
            SkinModel skinModel = CurrentGameState.Instance.GetModel<SkinModel>(modification.SkinID);
            spineWidget.skeletonDataAsset = ElementsFactory.Instance.GetHeroSkeletonAnimationDataAsset(skinModel.HeroPrefab);
            spineWidget.Initialize(true);
            spineWidget.ReInit();
            spineWidget.Skeleton.SetToSetupPose();
            spineWidget.AnimationState.SetAnimation(0, "animation", true);
            SetEmptyAttachment(spineWidget, skinModel, SkinModificationModel.Elements.Body);
            SetEmptyAttachment(spineWidget, skinModel, SkinModificationModel.Elements.Head);
            SetEmptyAttachment(spineWidget, skinModel, SkinModificationModel.Elements.Face);
            SetEmptyAttachment(spineWidget, skinModel, SkinModificationModel.Elements.Weapon);
            spineWidget.Skeleton.SetAttachment(modification.Element.SkeletonSlotName(),modification.SpriteName);
        }
        else {
            prize = GameObject.Instantiate(PrizeTemplate);
            var sprite = prize.GetComponent<UISprite>();
            // When no atlas is found for the collection, the template's own atlas stays in use.
            var atlas = newPrize.SpriteCollection.UIAtlas();
            if(atlas != null) {
                sprite.atlas = atlas;
            }

            sprite.spriteName = newPrize.SpriteName;
            sprite.Update();
            sprite.MakePixelPerfect();
        }
        // Each item starts at zero scale under the grid; PrizeTweens grows it to full size.
        prize.transform.parent = prizeGrid.transform;
        prize.gameObject.SetActive(true);
        prize.transform.Reset();
        prize.transform.localScale = Vector3.zero;
    }

    /// <summary>
    /// Slots the skeleton lacks are skipped, so skins without some elements still work.
    /// </summary>
    void SetEmptyAttachment(UISpineWidget spine, SkinModel skinModel, SkinModificationModel.Elements el) {
        string slotName = el.SkeletonSlotName();
        if(spine.Skeleton.FindSlot(slotName) != null) {
            spine.Skeleton.SetAttachment(slotName, SkinModificationsPanelItem.GetAttachmentEmptyName(skinModel, el));
        }
    }

    public void GridReposition() {
        // Moving these two to the end of the child list before Reposition places them after the
        // prize items.
        prizeSkin.transform.SetAsLastSibling();
        pvpUnlock.transform.SetAsLastSibling();
        prizeGrid.Reposition();
    }

    /// <summary>
    /// The label scales in first, the prizes follow after 0.3 s, and the take button fades and
    /// scales in after 0.6 s.
    /// </summary>
    void PrizeTweens() {
        LeanTween.scale(YourPrizeLabel.gameObject, Vector3.one, 0.5f).setEaseOutExpo();
        List<Transform> prizeTransforms = prizeGrid.GetChildList();
        for(int i = 0; i < prizeTransforms.Count; i++) {
            LeanTween.scale(prizeTransforms[i].gameObject, Vector3.one, 0.5f).setEaseOutExpo().setDelay(0.3f);
        }
        // Button animation is off during the tween. It is turned back on, with alpha and default
        // colour forced to full, once the tween completes.
        PrizeGetButton.GetComponent<ButtonAnimation>().enabled = false;
        Tweeners.TweenUIWidgetAlpha(PrizeGetButton.UIWidget(), 0, 1, 0.5f).setEaseOutExpo().setDelay(0.6f);
        LeanTween.scale(PrizeGetButton, Vector3.one, 0.5f).setEaseOutExpo().setDelay(0.6f).setOnComplete(() => {
            PrizeGetButton.UIWidget().alpha = 1f;
            PrizeGetButton.GetComponent<UIButton>().defaultColor = Color.white;
            PrizeGetButton.GetComponent<ButtonAnimation>().enabled = true;
        });

        var skins = CurrentGameState.Instance.GetAllModelsInGroup<SkinModel>(SkinModel.Path);
        for(int i = 0; i < skins.Count; i++) {
            var skinModel = skins[i];
            // Only the first skin unlocked by reaching exactly this level, and not already opened,
            // is shown and kept for granting.
            if(skinModel.UnblockCondition == SkinModel.Condition.Level && skinModel.MinLvl == level && !PlayerController.Instance.Inventory.IsSkinOpened(skinModel.Name)) {
                prizeSkin.gameObject.SetActive(true);
                prizeSkin.skeletonDataAsset = ElementsFactory.Instance.GetHeroSkeletonAnimationDataAsset(skinModel.HeroPrefab);
                prizeSkin.Initialize(true);
                prizeSkin.AnimationState.SetAnimation(0, "animation", true);
                prizeSkin.Skeleton.SetToSetupPose();

                prizeSkinModel = skinModel;
                break;
            }
        }
        // The PvP marker shows, and the analytics event fires, only on the level equal to
        // PvpUnlockLvl.
        pvpUnlock.SetActive(PlayerController.Instance.PlayerInfo.Settings.PvpUnlockLvl == level);
        if(PlayerController.Instance.PlayerInfo.Settings.PvpUnlockLvl == level) {
            DevToDev.CustomEventParams param = new DevToDev.CustomEventParams();
            param.AddParam("TopScore", PlayerController.Instance.PlayerInfo.MaxScore);
            param.AddParam("SingleBattles", PlayerController.SingleBattlesNum);
            param.AddParam("XP", PlayerController.Instance.PlayerInfo.Experience);
            Analytics.CustomEvent("PVP_Unlock", param);
        }

        GridReposition();
    }

    void RestoreBlur(ViewController vc) {
        OnWindowClosed -= RestoreBlur;
        BlurController.ShowBlur(true);
    }

    protected override void DeInit(bool fromDestroy) {
        base.DeInit(fromDestroy);
        TutorialArrowWindow.OnBlockerUsed -= MakeOnTopOfTutorials;
        PlayerInfoWidget.DeInit(fromDestroy);
    }

    /// <summary>
    /// Logs the level reached, grants this window's prizes, then either opens the next level's
    /// window or ends the chain.
    /// </summary>
    protected override void CloseSingle() {
        base.CloseSingle();
        CustomEventParams closeParams = new CustomEventParams();
        closeParams.AddParam("Num", level);
        Analytics.CustomEvent("Level", closeParams);
        for(int i = 0; i < prizes.Count; i++) {
            InventoryModel.Item invItem = null;
            // A bonus prize is granted as the player's existing bonus entry. Any other prize
            // becomes a new item, but only if no skin modification in the inventory has the same
            // full path, so a repeated modification is not added twice.
            if(prizes[i].Type == ItemModel.ItemType.Bonus) {
                invItem = PlayerController.Instance.GetBonus((prizes[i] as BonusItemModel).BonusType);
            }
            else {
                if(PlayerController.Instance.Inventory.SkinModifications.Find(mod => mod.ItemName == prizes[i].GetFullPath()) == null) {
                    invItem = new InventoryModel.Item(prizes[i]);
                }
            }
            if(invItem != null) {
                PlayerController.Instance.Inventory.AddInventoryItem(invItem);
            }
        }
        if (prizeSkinModel != null) {
            PlayerController.Instance.Inventory.AddInventoryItem(new InventoryModel.Item(prizeSkinModel));
        }
        // Example: closing with LevelsCount 3 opens a window with 2, and so on. OnChainClose fires
        // only when a window with 1 closes.
        if(LevelsCount > 1) {
            LevelsCount--;
            InstancesManager.WindowsManager.CreateWindow(new GetNewLevelStarter(LevelsCount)).View.Show();
        }
        else if(OnChainClose != null) {
            OnChainClose();
        }
    }
}
