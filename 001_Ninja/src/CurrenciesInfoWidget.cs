/*
 * Displays the player's gold and crystal totals and animates currency rewards flying into them.
 * Init subscribes to the player's currency events and refreshes both labels; it first removes any
 * earlier subscription, so calling it again still leaves one handler each. DeInit removes those
 * handlers along with the per-frame font update hooked in Start. ShowCoins spreads a reward across
 * pooled FlightCoin objects that fly into the gold or crystal container and credit the player as
 * they land, so the totals change through the coins and not here.
 */
using Engine.Source.Components.Gui;
using System;
using UnityEngine;

public class CurrenciesInfoWidget : MonoBehaviourEx
{
    public UIPanel Panel;

    public UILabel goldCountLabel;
    public UILabel crystalsCountLabel;

    public GameObject GoldContainer;
    public GameObject CrystalContainer;

    public GameObject coinImage;
    public GameObject CrystalImage;

    public FlightCoin coinTemplate;
    public GameObject FlightItemTemplate;

    public GameObject plusButton;

    public event Action<ViewController> OnShopOpened;

    public ShopWindowView ShopWindow;

    /// <summary>
    /// Font size of the gold label as set up before any fitting, captured in Start.
    /// </summary>
    private int orgFontSize;

    public void Init(ViewController wnd)
    {
        PlayerController.Instance.PlayerInfo.OnGoldChanged -= PlayerInfo_OnGoldChanged;
        PlayerController.Instance.PlayerInfo.OnCrystalsChanged -= PlayerInfo_OnCrystalsChanged;
        PlayerController.Instance.PlayerInfo.OnNotEnoughGold -= PlayerInfo_OnNotEnoughCurrency;
        PlayerController.Instance.PlayerInfo.OnNotEnoughCrystals -= PlayerInfo_OnNotEnoughCurrency;

        PlayerController.Instance.PlayerInfo.OnGoldChanged += PlayerInfo_OnGoldChanged;
        PlayerController.Instance.PlayerInfo.OnCrystalsChanged += PlayerInfo_OnCrystalsChanged;
        PlayerController.Instance.PlayerInfo.OnNotEnoughGold += PlayerInfo_OnNotEnoughCurrency;
        PlayerController.Instance.PlayerInfo.OnNotEnoughCrystals += PlayerInfo_OnNotEnoughCurrency;

        UpdateViewOnGoldChanged();
        UpdateViewOnCrystalsChanged();

        if (plusButton != null)
        {
            plusButton.SetActive(!(wnd is ShopWindowView));
        }
    }

    private void Start()
    {
        orgFontSize = goldCountLabel.fontSize;
        InstancesManager.OnUpdate -= OnUpdate;
        InstancesManager.OnUpdate += OnUpdate;
    }

    private void OnUpdate()
    {
        // Resets both labels to the original size first, then sets both to the smaller of their
        // fitted sizes, so the gold and crystal amounts render at one common size.
        goldCountLabel.fontSize = crystalsCountLabel.fontSize = orgFontSize;
        goldCountLabel.fontSize = crystalsCountLabel.fontSize = Mathf.Min(goldCountLabel.finalFontSize, crystalsCountLabel.finalFontSize);
    }


    void PlayerInfo_OnNotEnoughCurrency()
    {
        // The isTweening check keeps repeated warnings from stacking pulses; each pulse scales the
        // whole widget to 1.2 and back.
        if (!LeanTween.isTweening(gameObject))
            LeanTween.scale(gameObject, Vector3.one * 1.2f, .2f).setLoopPingPong(2);
    }

    private void PlayerInfo_OnGoldChanged(bool increased)
    {
        UpdateViewOnGoldChanged();

        // Only gains pulse the label; spending just updates the text.
        if (increased && !LeanTween.isTweening(goldCountLabel.gameObject))
            LeanTween.scale(goldCountLabel.gameObject, Vector3.one * 1.5f, .2f).setLoopPingPong(1);
    }

    private void UpdateViewOnGoldChanged()
    {
        goldCountLabel.text = PlayerController.Instance.PlayerInfo.Gold.ToString();
    }

    private void PlayerInfo_OnCrystalsChanged(bool increased)
    {
        UpdateViewOnCrystalsChanged();

        if (increased && !LeanTween.isTweening(crystalsCountLabel.gameObject))
            LeanTween.scale(crystalsCountLabel.gameObject, Vector3.one * 1.5f, .2f).setLoopPingPong(1);
    }

    private void UpdateViewOnCrystalsChanged()
    {
        crystalsCountLabel.text = PlayerController.Instance.PlayerInfo.Crystals.ToString();
    }

    public void OnBuyCurrenciesClick()
    {
        // Opens the shop on the premium coins category, focused on its second item.
        var wndStarter = new ShopWindowStarter(ShopPanel.CategoryIDs.PremiumCoins, ShopPanel.FocusOnItem.Second, ShopPanel.CloseCondition.None);
        ShopWindow = (InstancesManager.WindowsManager.CreateWindow(wndStarter).View as ShopWindowView);
        ShopWindow.Show();
    }

    public void OnGoldCheatClick()
    {
    }

    public void OnCrystalsCheatClick()
    {
    }

    public void ShowCoins(Transform from, int count, bool isCrystals = false)
    {
        if (count <= 0)
        {
            return;
        }

        float retainedGold = 0;

        // Example: 10 gold with minGoldValue 3 gives 4 coins, worth 3, 3, 3 and a last coin of 10
        // - 3*3 = 1, for a total of 10.
        int coinCount = (int)Math.Ceiling(1f * count / FlightCoin.minGoldValue);
        var coeff = coinCount / (float)FlightCoin.maxCoinCount;

        // Above maxCoinCount the coin count is scaled down and each coin carries more. For
        // example, 600 gold gives 200 coins and coeff 2, so 100 coins of 6.
        if (coeff > 1f)
        {
            coinCount = (int)(coinCount / coeff);
        }

        for (int i = 0; i < coinCount; i++)
        {
            FlightCoin coin = ElementsFactory.Instance.poolManagerGUI.PopOrCreate(coinTemplate);
            coin.transform.parent = isCrystals ? CrystalContainer.transform : GoldContainer.transform;
            coin.UIWidget.ParentHasChanged();
            coin.transform.position = from.position;
            coin.transform.localScale = Vector3.one;
            coin.gameObject.UISprite().spriteName = isCrystals ? CrystalImage.UISprite().spriteName : coinImage.UISprite().spriteName;
            coin.gameObject.SetActive(true);

            // The int cast below drops the fractional part of a coin's value, so these parts are
            // collected and added back onto the last coin.
            float calcGold = coeff > 1f ? coeff * FlightCoin.minGoldValue : FlightCoin.minGoldValue;
            var fract = calcGold % 1;
            if (fract > 0)
            {
                retainedGold += fract;
            }

            if (i == coinCount - 1)
            {
                // The last coin takes whatever the earlier coins did not cover: 600 - 99*6 = 6 in
                // the 100-coin example.
                calcGold = count - i * calcGold;

                if (retainedGold > 0)
                {
                    calcGold += retainedGold;
                }
            }

            coin.GetComponent<FlightCoin>().Init((int)calcGold, isCrystals);
        }
    }

    public void ShowFlightItem(Vector3 fromPoint, InventoryModel.Item item)
    {
        // Items are instantiated each time rather than taken from the pool used for coins.
        var flightItem = Instantiate(FlightItemTemplate).GetComponent<FlightItem>();
        flightItem.transform.parent = transform;
        flightItem.transform.position = fromPoint;
        flightItem.transform.localScale = Vector3.one;
        flightItem.gameObject.SetActive(true);
        flightItem.Init(item);
    }

    public void DeInit(bool fromDestroy)
    {
        PlayerController.Instance.PlayerInfo.OnGoldChanged -= PlayerInfo_OnGoldChanged;
        PlayerController.Instance.PlayerInfo.OnCrystalsChanged -= PlayerInfo_OnCrystalsChanged;
        PlayerController.Instance.PlayerInfo.OnNotEnoughGold -= PlayerInfo_OnNotEnoughCurrency;
        PlayerController.Instance.PlayerInfo.OnNotEnoughCrystals -= PlayerInfo_OnNotEnoughCurrency;

        InstancesManager.OnUpdate -= OnUpdate;
    }
}
