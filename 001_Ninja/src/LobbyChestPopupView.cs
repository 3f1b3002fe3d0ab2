/*
 * Runs the weekly league chest popup as a chain of tweens. On first show, the header message grows
 * in, the chest drops in and loops its "ready" animation, and the open button appears. Clicking
 * the button plays "open", hides the button and the message, and after one second fades the chest
 * out and lays out one prize per reward, the last one as gold, and then shows the get button.
 * Close hands out the prizes: it adds the last prize's gold to the player and each other prize to
 * the inventory, then resets the weekly chest. If blur is on, it is hidden while the popup is open
 * and restored once when the popup closes.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class LobbyChestPopupView : ViewController
{
    public UISprite OpenButton;
    public UISprite GetButton;
        
    public UISpineWidget ChestSpineWidget;
    public UILabel MessageLabel;
    public UILabel LeagueLabel;
    public UILabel NextWeekLeagueLabel;
    public UISprite MaskotImage;

    public UIGrid PrizesGrid;
    public GameObject PrizeTemplate;
    private List<LobbyChestPopupItem> prizes = new List<LobbyChestPopupItem>();

    private float scaleSize = 0.75f;

    public override void Init()
    {
        base.Init();

        // The restore handler removes itself, so blur is shown again only once per close.
        if (BlurController.IsEnabled)
        {
            BlurController.HideBlur(true);
            OnWindowClosed += RestoreBlur;
        }

        OpenButton.gameObject.SetActive(false);
        OpenButton.alpha = 1;
        GetButton.gameObject.SetActive(false);
        GetButton.alpha = 1;
        PrizeTemplate.gameObject.SetActive(false);
        MessageLabel.gameObject.SetActive(false);
        LeagueLabel.text = string.Format(LocalizationManager.GetLocalizedString("ID_Text_LobbyChestPopup_Chest"), PlayfabController.Instance.NetSettings.Leagues[PlayfabController.Instance.LeagueNum()].GetLongName(), PlayfabController.Instance.SubLeagueNum());
        // The next-week league and sub-league come from EloScore minus 300.
        NextWeekLeagueLabel.text = string.Format(LocalizationManager.GetLocalizedString("ID_Text_LobbyChestPopup_NextWeekLeague"), PlayfabController.Instance.NetSettings.Leagues[PlayfabController.Instance.LeagueNum(PlayerController.Instance.PlayerInfo.EloScore - 300)].GetLongName(), PlayfabController.Instance.SubLeagueNum(PlayerController.Instance.PlayerInfo.EloScore - 300));

        // Puts the chest back in its setup pose so each opening starts from the closed chest.
        ChestSpineWidget.Initialize(true);
        ChestSpineWidget.ReInit();
        ChestSpineWidget.Skeleton.SetToSetupPose();
        
        ChestSpineWidget.gameObject.SetActive(false);

        // This handler removes itself on the first show, so the header and chest sequence starts
        // only once.
        OnShowWindow += LobbyChestPopupView_OnShowWindow;
    }

    private void LobbyChestPopupView_OnShowWindow(ViewController obj)
    {
        OnShowWindow -= LobbyChestPopupView_OnShowWindow;
        ShowHeaderMessage();
    }

	private void RestoreBlur(ViewController vc)
	{
		OnWindowClosed -= RestoreBlur;
		BlurController.ShowBlur(true);
	}

    public void OnOpenClick()
    {
        ChestSpineWidget.AnimationState.SetAnimation(0, "open", false);
        HideOpenButton();
        HideHeaderMessage();
        // The one-second delay lets the open animation play before the chest fades and the prizes
        // appear.
        LeanTween.delayedCall(this.gameObject, 1.0f, HideChest);
    }

    private void HideHeaderMessage()
    {
        LeanTween.cancel(MessageLabel.gameObject);
        MessageLabel.transform.localScale = Vector3.one;
        LeanTween.scale(MessageLabel.gameObject, new Vector3(scaleSize, scaleSize, scaleSize), 0.3f);
        Tweeners.TweenUIWidgetAlpha(MessageLabel, 0, 0.3f);
    }

    private void ShowHeaderMessage()
    {
        MessageLabel.gameObject.SetActive(true);
        LeanTween.cancel(MessageLabel.gameObject);
        MessageLabel.transform.localScale = new Vector3(scaleSize, scaleSize, scaleSize);
        MessageLabel.alpha = 0;
        LeanTween.scale(MessageLabel.gameObject, Vector3.one, 0.3f).setOnComplete(ShowChest);
        Tweeners.TweenUIWidgetAlpha(MessageLabel, 1, 0.3f);
    }

    private void ShowChest()
    {
        float chestPos = ChestSpineWidget.transform.localPosition.y;
        ChestSpineWidget.gameObject.SetActive(true);
        LeanTween.cancel(ChestSpineWidget.gameObject);
        ChestSpineWidget.transform.localScale = Vector3.one;
        // The chest starts 700 units above where it rests and drops back with a bounce over 0.4
        // seconds.
        ChestSpineWidget.transform.localPosition += Vector3.up * 700;
        ChestSpineWidget.alpha = 1;
        LeanTween.moveLocalY(ChestSpineWidget.gameObject, chestPos, 0.4f).setEase(LeanTweenType.easeOutBounce).setOnComplete(()=>
                                                                                    {
                                                                                        ChestSpineWidget.AnimationState.SetAnimation(0, "ready", true);
                                                                                        ShowOpenButton();
                                                                                    }
                                                                                   );
    }

    private void HideChest()
    {
        LeanTween.cancel(ChestSpineWidget.gameObject);
        ChestSpineWidget.transform.localScale = Vector3.one;
        ChestSpineWidget.alpha = 1;
        LeanTween.scale(ChestSpineWidget.gameObject, new Vector3(scaleSize, scaleSize, scaleSize), 0.3f);
        Tweeners.TweenUIWidgetAlpha(ChestSpineWidget, 0, 0.3f);
        ShowPrizes();
    }

    private void ShowPrizes()
    {
        var netSettings = PlayfabController.Instance.NetSettings;
        
        // The last entry in this list is shown and paid out as gold, and the others are shown as
        // items.
        List<InventoryModel.Item> inventoryItems = PlayerController.Instance.UsePVPWeeklyChest(PlayfabController.Instance.LeagueNum(), PlayerController.Instance.PlayerInfo.Reward.Gold);

        for (int i = 0; i < inventoryItems.Count; i++)
        {
            LobbyChestPopupItem item = GameObject.Instantiate(PrizeTemplate).GetComponent<LobbyChestPopupItem>();
            item.transform.parent = PrizesGrid.transform;
            item.transform.Reset();
            prizes.Add(item);
        }

        // With more than two prizes, the cells narrow by 40 for each prize after the first. For
        // example, 4 prizes make each cell 120 narrower.
        if (inventoryItems.Count > 2)
        {
            PrizesGrid.cellWidth -= 40 * (inventoryItems.Count - 1);
        }

        PrizesGrid.Reposition();

        for (int i = 0; i < inventoryItems.Count; i++)
        {
            prizes[i].gameObject.SetActive(true);
            // The prize scale shrinks as the number of prizes grows; for example, 3 prizes give
            // 1.2 - 0.3 = 0.9.
            prizes[i].Init(inventoryItems[i], 1.2f - (inventoryItems.Count) * 0.1f, i == inventoryItems.Count - 1);
        }

        LeanTween.delayedCall(this.gameObject, 0.3f, ShowGetButton);
    }

    private void HideGetButton()
    {
        LeanTween.cancel(GetButton.gameObject);
        GetButton.transform.localScale = Vector3.one;
        GetButton.gameObject.SetActive(true);
        LeanTween.scale(GetButton.gameObject, new Vector3(scaleSize, scaleSize, scaleSize), 0.1f);
        Tweeners.TweenUIWidgetAlpha(GetButton, 0, 0.1f);
    }

    private void ShowGetButton()
    {
        LeanTween.cancel(GetButton.gameObject);
        GetButton.transform.localScale = new Vector3(scaleSize, scaleSize, scaleSize);
        GetButton.alpha = 0;
        GetButton.gameObject.SetActive(true);
        LeanTween.scale(GetButton.gameObject, Vector3.one, 0.1f);
        Tweeners.TweenUIWidgetAlpha(GetButton, 1, 0.1f);
    }

    private void HideOpenButton()
    {
        OpenButton.GetComponent<BoxCollider>().enabled = false;
        LeanTween.cancel(OpenButton.gameObject);
        OpenButton.transform.localScale = Vector3.one;
        LeanTween.scale(OpenButton.gameObject, new Vector3(scaleSize, scaleSize, scaleSize), 0.1f);
        Tweeners.TweenUIWidgetAlpha(OpenButton, 0, 0.1f);
    }

    private void ShowOpenButton()
    {
        OpenButton.gameObject.SetActive(true);
        OpenButton.GetComponent<BoxCollider>().enabled = true;
        LeanTween.cancel(OpenButton.gameObject);
        OpenButton.transform.localScale = new Vector3(scaleSize, scaleSize, scaleSize);
        OpenButton.alpha = 0;
        LeanTween.scale(OpenButton.gameObject, Vector3.one, 0.1f);
        Tweeners.TweenUIWidgetAlpha(OpenButton, 1, 0.1f);
    }

    public override void Close()
    {
        
        // If the chest was never opened, prizes is empty and nothing is paid out, but
        // ResetWeekChest still runs.
        for (int i = 0; i < prizes.Count; i++)
        {
            // The last prize is the gold one, and its amount is parsed from its label.
            if (i == prizes.Count - 1)
                PlayerController.Instance.PlayerInfo.Gold += prizes[i].ShowCoins();
            else
                PlayerController.Instance.Inventory.AddInventoryItem(prizes[i].Item);
            prizes[i].Hide();
        }

        RewardController.Instance.ResetWeekChest();

        base.Close();
    }
}
