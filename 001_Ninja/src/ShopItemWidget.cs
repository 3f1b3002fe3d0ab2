/*
 * Draws one product card in a scrolling shop and carries out its purchase. The owning scroll panel
 * calls Init, which stores the panel and item, makes the card unbuyable until SetFocused, and
 * fills colors, price, amounts and icon. OnBuyClick either pays in game currency at once or starts
 * a store purchase through ProductsManager. Both routes end in
 * ProductsManager_OnTransactionComplete, which sends analytics, then applies the item and closes
 * the window when the close rule allows, or else plays fly-to-balance effects and leaves the
 * window open. When the panel is not a ShopPanel, the host view is treated as a MoneyWindowView
 * instead.
 */
using UnityEngine;
using System.Collections.Generic;
public class ShopItemWidget : MonoBehaviourEx, IScrollShopPanelItem<ProductShopModel.Item>
{
    #region Variables
    public UISprite ImageTop;
    public UISprite ImageBack;
    public UISprite ImageBottom;
    public UILabel Description;
    public UISprite BuyButton;
    public UILabel PriceLabel;
    public UISprite PriceIcon;
    public UILabel CurrencyLabel;
    public GameObject InformationButton;
    public UISprite Icon;
    public UILabel GoodAmount;
    public UISprite GoodIcon;
    public UILabel StartPackIncubatorAmountLabel;
    public UILabel IncubatorAmountLabel;

    /// <summary>
    /// Null when Init received a scroll panel that is not a ShopPanel; the purchase handler then
    /// takes the MoneyWindowView route and always closes the window.
    /// </summary>
    private ShopPanel panel;
    private ProductShopModel.Item item;
    /// <summary>
    /// Mirrors whether the buy button's collider is on; only a card with its collider on can
    /// receive OnBuyClick taps.
    /// </summary>
    private bool focused;
    #endregion
    #region Custom Methods

    public GameObject GetScaleObject()
    {
        return gameObject;
    }

    public void SetFocused()
    {
        focused = true;
        BuyButton.GetComponent<BoxCollider>().enabled = true;
    }

    public void SetUnfocused()
    {
        focused = false;
        BuyButton.GetComponent<BoxCollider>().enabled = false;
    }

    public bool IsFocused()
    {
        return focused;
    }

    /// <summary>
    /// Starts unfocused, so this card cannot be bought until SetFocused is called.
    /// </summary>
    public void Init(ScrollShopPanel<ProductShopModel.Item> panel, ProductShopModel.Item item)
    {
        // The as-cast gives null for any other ScrollShopPanel type, which selects the
        // non-ShopPanel path in the purchase handler.
        this.panel = panel as ShopPanel;
        this.item = item;
        SetUnfocused();
        UpdateView();
    }

    /// <summary>
    /// Fills the card once from item; elements are only switched off here, never back on.
    /// </summary>
    private void UpdateView()
    {
        ImageTop.color = item.AssignedCategoryModel.Color;
        ImageBack.color = item.AssignedCategoryModel.ImageBackColor;
        ImageBottom.color = item.AssignedCategoryModel.Color;

        Description.text = item.GetString();
        PriceLabel.text = item.GetPriceString();
        // Coins-type products show a store currency symbol instead of a price sprite, and they are
        // the ones OnBuyClick sends through ProductsManager.
        if (item.Type == ProductShopModel.ProductTypes.Coins)
        {
            PriceIcon.gameObject.SetActive(false);
            CurrencyLabel.text = item.GetCurrencySymbol();
            // A zero-duration tween sets the price label's local x to 8 at once.
            LeanTween.moveLocalX(PriceLabel.gameObject, 8f, 0f);
        }
        else
        {
            CurrencyLabel.gameObject.SetActive(false);
            PriceIcon.spriteName = item.GetPriceSpriteName();
        }

        ItemPackModel itemPackModel = item.AssignedItemModel.Model as ItemPackModel;
        if (itemPackModel != null)
        {
            // A one-entry pack of a resource shows that amount and the resource's sprite; any
            // other pack hides the amount.
            if (itemPackModel.ItemsList.Count < 2 && itemPackModel.ItemsList[0].Model.Type.Equals(ItemModel.ItemType.Resources))
            {
                GoodAmount.text = itemPackModel.ItemsList[0].Count.ToString();
                GoodIcon.spriteName = itemPackModel.ItemsList[0].Model.SpriteName;
            }
            else
            {
                GoodAmount.gameObject.SetActive(false);
            }
            // Only the starter pack shows an incubator count; with several ChestIncubator entries,
            // the last entry's count wins.
            if (itemPackModel.PurchaseSKU.Equals(ShopPanel.StarterPack))
            {
                for (int i = 0; i < itemPackModel.ItemsList.Count; i++)
                {
                    if (itemPackModel.ItemsList[i].Model.Type.Equals(ItemModel.ItemType.ChestIncubator))
                    {
                        StartPackIncubatorAmountLabel.text = itemPackModel.ItemsList[i].Count.ToString();
                    }
                }
            }
            else
            {
                StartPackIncubatorAmountLabel.gameObject.SetActive(false);
            }

            // A one-entry incubator pack shows its count on a separate label.
            if (itemPackModel.ItemsList.Count < 2 && itemPackModel.ItemsList[0].Model.Type.Equals(ItemModel.ItemType.ChestIncubator))
            {
                IncubatorAmountLabel.text = itemPackModel.ItemsList[0].Count.ToString();
            }
            else
            {
                IncubatorAmountLabel.gameObject.SetActive(false);
            }
        }
        else
        {
            GoodAmount.gameObject.SetActive(false);
            StartPackIncubatorAmountLabel.gameObject.SetActive(false);
            IncubatorAmountLabel.gameObject.SetActive(false);
        }
        if (InformationButton != null)
        {
            InformationButton.SetActive(false);
        }
        // The information button, hidden just above, comes back only for chest models, since
        // OnInformationButtonClick reads chest prizes.
        ChestSettingsModel chestSettingsModel = item.AssignedItemModel.Model as ChestSettingsModel;
        if (chestSettingsModel != null && InformationButton != null)
        {
            InformationButton.SetActive(true);
        }
        // Keep the layout width, let the new sprite take its native size, then shrink it back if
        // it grew; BasedOnWidth makes the height follow, so a 160x80 sprite in a 100-wide slot
        // ends up 100x50, while narrower sprites stay native.
        int width = Icon.width;
        Icon.spriteName = item.AssignedItemModel.Model.SpriteName;
        Icon.MakePixelPerfect();
        if (Icon.width > width)
        {
            Icon.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
            Icon.width = width;
        }
    }

    public void OnBuyClick()
    {
        if (item.Type != ProductShopModel.ProductTypes.Coins)
        {
            // In-game currency purchases finish at once: after a successful payment, the
            // completion handler is called directly with StatusCompleted and no transaction data.
            if (PlayerController.Instance.PlayerInfo.PayIngameCurrencyForItem(item))
            {
                ProductsManager_OnTransactionComplete(ProductsManager.StatusCompleted, string.Empty, null, false);
            }
        }
        else
        {
            ProductsManager.ProductIdentity product = InstancesManager.ProductsManager.GetProduct(item.SKU);
            // Nothing happens if the store has no product or no info for the SKU; the handler is
            // subscribed just before Buy and removes itself on its first callback.
            if (product != null && product.info != null)
            {
                ProductsManager.OnTransactionComplete += ProductsManager_OnTransactionComplete;
                InstancesManager.ProductsManager.Buy(product);
            }
        }
    }

    private void ProductsManager_OnTransactionComplete(string status, string transactionID, ProductsManager.ProductIdentity product, bool restored)
    {
        // Removing the handler before checking the status means one subscription serves one
        // callback, so after any non-completed status a new tap is needed to try again.
        ProductsManager.OnTransactionComplete -= ProductsManager_OnTransactionComplete;
        if (status != ProductsManager.StatusCompleted)
        {
            return;
        }

        // Analytics are sent only for purchases made inside a ShopPanel; Referrer is the name of
        // the sibling just before the host view.
        if (panel != null)
        {
            DevToDev.Analytics.InAppPurchase(item.SKU, item.AssignedItemModel.Model.Type.ToString(), 1, (int)item.Price, item.Type.ToString());
            DevToDev.CustomEventParams param = new DevToDev.CustomEventParams();
            param.AddParam("Referrer", this.ViewController.transform.parent.GetChild(this.ViewController.transform.GetSiblingIndex() - 1).name);
            param.AddParam("Item", item.SKU);
            param.AddParam("Currency", item.Type.ToString());
            param.AddParam("Coins", PlayerController.Instance.PlayerInfo.Gold);
            param.AddParam("Platinum", PlayerController.Instance.PlayerInfo.Crystals);
            param.AddParam("Price", (double)item.Price);
            param.AddParam("PrevBalance", item.Type == ProductShopModel.ProductTypes.Coins ? PlayerController.Instance.PlayerInfo.Gold : PlayerController.Instance.PlayerInfo.Crystals);
            DevToDev.Analytics.CustomEvent("Puchase_Shop", param);
        }
        else
        {
            (this.ViewController as MoneyWindowView).OnItemBought(item);
        }
        if (item.SKU == ShopPanel.StarterPack)
        {
            PlayerController.Instance.PlayerInfo.StartPackBought = true;
        }

        // With no ShopPanel the item is always applied and the window closed; inside a ShopPanel,
        // CheckToClose decides, and AfterItemBought runs only after ApplyShopItem.
        if (panel == null || panel.CheckToClose(item))
        {
            PlayerController.Instance.ApplyShopItem(item);
            if (panel != null)
            {
                panel.AfterItemBought(item.AssignedItemModel.Model);
                panel.wnd.Close();
            }
            else
            {
                this.ViewController.Close();
            }
        }
        else
        {
            // A consumable that meets its condition has its buy button retired while the window
            // stays open.
            if (item.AssignedItemModel.Model.CheckConsumableCondition())
            {
                MarkConsumableDone();
            }

            ItemPackModel itemPackModel = item.AssignedItemModel.Model as ItemPackModel;
            if (itemPackModel != null)
            {
                // Resource entries are routed by full path to the coin or crystal counter effect,
                // and resources with any other path show nothing; each non-resource entry spawns
                // its own flying icon.
                for (int i = 0; i < itemPackModel.ItemsList.Count; i++)
                {
                    if (itemPackModel.ItemsList[i].Model.Type.Equals(ItemModel.ItemType.Resources))
                    {
                        switch (itemPackModel.ItemsList[i].Model.GetFullPath())
                        {
                            case "Items.Resources.Coins":
                                panel.currenciesInfoWidget.ShowCoins(transform, itemPackModel.ItemsList[i].Count, false);
                                break;
                            case "Items.Resources.Crystals":
                                panel.currenciesInfoWidget.ShowCoins(transform, itemPackModel.ItemsList[i].Count, true);
                                break;
                        }
                    }
                    else
                    {
                        GameObject flightItem = ShowFlightItem();
                        flightItem.GetComponent<FlightItem>().Init(itemPackModel.ItemsList[i]);
                    }
                }
            }
            else
            {
                // An item that is not a pack gets one flying icon for the whole shop item.
                GameObject flightItem = ShowFlightItem();
                flightItem.GetComponent<FlightItem>().Init(item);
            }
        }
    }

    /// <summary>
    /// Clones the currency widget's flight template under that widget's panel, at this card's world
    /// position; the scale is reset to one after reparenting and the clone is activated explicitly.
    /// </summary>
    private GameObject ShowFlightItem() 
    {
        GameObject flightItem = Instantiate(panel.currenciesInfoWidget.FlightItemTemplate);
        flightItem.transform.parent = panel.currenciesInfoWidget.Panel.transform;
        flightItem.transform.position = transform.position;
        flightItem.transform.localScale = Vector3.one;
        flightItem.SetActive(true);
        return flightItem;
    }

    /// <summary>
    /// The collider goes off first so no further tap lands during the 0.5 s shrink; earlier tweens
    /// on the button are cancelled, and the button is deactivated when the shrink ends.
    /// </summary>
    private void MarkConsumableDone()
    {
        BuyButton.GetComponent<BoxCollider>().enabled = false;
        LeanTween.cancel(BuyButton.gameObject);
        LeanTween.scale(BuyButton.gameObject, Vector3.zero, 0.5f).setOnComplete(() => BuyButton.gameObject.SetActive(false));
    }

    /// <summary>
    /// Reachable only through the information button, which UpdateView shows only for
    /// ChestSettingsModel items, so the cast matches. Each quality's chance is averaged over all
    /// prizes: two prizes with Rare 0.2 and 0.4 give Rare 0.3, and the result is shown in a
    /// probabilities window.
    /// </summary>
    public void OnInformationButtonClick()
    {
        List<ChestSettingsModel.ChestPrizeItem> prizes = (item.AssignedItemModel.Model as ChestSettingsModel).Prizes;
        Dictionary<ItemQualityTypes, float> probabilities = new Dictionary<ItemQualityTypes, float>() { { ItemQualityTypes.Normal, 0f }, { ItemQualityTypes.Rare, 0f }, { ItemQualityTypes.Legendary, 0f } };
        for (int i = 0; i < prizes.Count; i++)
        {
            probabilities[ItemQualityTypes.Normal] += prizes[i].QualityPossibilities[ItemQualityTypes.Normal];
            probabilities[ItemQualityTypes.Rare] += prizes[i].QualityPossibilities[ItemQualityTypes.Rare];
            probabilities[ItemQualityTypes.Legendary] += prizes[i].QualityPossibilities[ItemQualityTypes.Legendary];
        }
        probabilities[ItemQualityTypes.Normal] /= prizes.Count;
        probabilities[ItemQualityTypes.Rare] /= prizes.Count;
        probabilities[ItemQualityTypes.Legendary] /= prizes.Count;
        InstancesManager.WindowsManager.CreateWindow(new ProbabilitiesWindowStarter(probabilities)).View.Show();
    }


    /// <summary>
    /// The transaction event is static, so a subscription still pending when the card is destroyed
    /// is removed here rather than left pointing at the dead card.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        ProductsManager.OnTransactionComplete -= ProductsManager_OnTransactionComplete;
    }

    #endregion
}
