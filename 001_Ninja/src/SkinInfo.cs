/*
 * Fills the info panel for one skin: description, bonus slots, trait icons and the unlock or
 * purchase widgets. InitCurrentModel is the entry point and checks whether the skin is opened. The
 * description and every trait icon are shown only for an opened skin. InitCurrentLockedState then
 * chooses which unlock widgets appear and, for money-unlocked skins, caches the shop product that
 * OnBuySkinClick uses later. Trait icons open a tooltip whose localization keys are built from the
 * icon's GameObject name.
 */
using System;
using UnityEngine;
using DevToDev;

public class SkinInfo : MonoBehaviourEx
{
    public UILabel description;
    public BonusSlots bonusSlots;

    public UIGrid iconsGrid;

    public GameObject iconHeavy;
    public GameObject iconLight;
    public GameObject iconMachineGun;
    public GameObject iconRedView;
    public GameObject icon2Slots;
    public GameObject icon1Slot;
    public GameObject iconEncView;
    public GameObject iconExplode;
    public GameObject iconFastShoot;

    public ToolTip toolTip;

    private SkinModel currentModel;
    public void InitCurrentModel(SkinModel currentModel)
    {
        this.currentModel = currentModel;
        bool isSkinOpened = PlayerController.Instance.Inventory.IsSkinOpened(currentModel.Name);
        description.text = LocalizationManager.GetLocalizedString(currentModel.GetDefaultLocalizationID());
        description.gameObject.SetActive(isSkinOpened);
        bonusSlots.Init(currentModel, isSkinOpened);
        // The icons come from fixed thresholds. A fall coefficient of 1.2 shows heavy and 0.8
        // shows light, while exactly 1.0 shows neither. A death-point ratio of 0.6 shows red view
        // and 0.3 shows the other view, while values from 0.4 to 0.5 show neither. Three bonus
        // slots show icon2Slots and two show icon1Slot.
        iconHeavy.SetActive(currentModel.TowerFallSpeedCoeff > 1.0f && isSkinOpened);
        iconLight.SetActive(currentModel.TowerFallSpeedCoeff < 1.0f && isSkinOpened);
        iconMachineGun.SetActive(currentModel.ShootsPerSecond >= 8.0f && isSkinOpened);
        iconRedView.SetActive(currentModel.DeathPointPositionTowerHeightRatio > 0.5f && isSkinOpened);
        icon2Slots.SetActive(currentModel.BonusSlotsCount == 3 && isSkinOpened);
        icon1Slot.SetActive(currentModel.BonusSlotsCount == 2 && isSkinOpened);
        iconEncView.SetActive(currentModel.DeathPointPositionTowerHeightRatio < 0.4f && isSkinOpened);
        iconExplode.SetActive(currentModel.ShellPrefab == "explosive" && isSkinOpened);
        iconFastShoot.SetActive(currentModel.ShootSpeedCoef >= 2.0f && isSkinOpened);
        // Lays the grid out again after icon visibility has changed.
        iconsGrid.Reposition();

        InitCurrentLockedState(currentModel, isSkinOpened);
    }

    public GameObject buyButton;
    public UILabel priceLabel;
    public UILabel lvlUnlock;
    public UILabel chestUnlock;
    private void InitCurrentLockedState(SkinModel currentModel, bool isSkinOpened)
    {
        // An opened skin hides all purchase and unlock widgets and needs nothing more.
        if (isSkinOpened)
        {
            buyButton.gameObject.SetActive(false);
            priceLabel.gameObject.SetActive(false);
            lvlUnlock.gameObject.SetActive(false);
            chestUnlock.gameObject.SetActive(false);
            return;
        }

        switch (currentModel.UnblockCondition)
        {
            // None changes nothing, so the widgets keep whatever state the previously shown skin
            // left.
            case SkinModel.Condition.None:
                break;
            case SkinModel.Condition.Level:
                buyButton.gameObject.SetActive(false);
                chestUnlock.gameObject.SetActive(false);
                priceLabel.gameObject.SetActive(false);
                lvlUnlock.gameObject.SetActive(true);
                lvlUnlock.text = string.Format(LocalizationManager.GetLocalizedString("ID_Text_ChooseSkinWindow_LevelLocked"), currentModel.MinLvl.ToString());
                break;
            case SkinModel.Condition.Money:
                buyButton.gameObject.SetActive(true);
                chestUnlock.gameObject.SetActive(true);
                priceLabel.gameObject.SetActive(true);
                lvlUnlock.gameObject.SetActive(false);
                // Takes the first shop category whose first item is a skin, then finds this
                // model's product in it. The result is cached in product.
                var items = PlayerController.Instance.ProductsShop.Categories.Find(e => e.Items.Count > 0 && e.Items[0].AssignedItemModel.Model.Type == ItemModel.ItemType.Skin).Items;
                product = items.Find(e => e.AssignedItemModel.Model == currentModel);
                priceLabel.text = product.GetPriceString();
                break;
        }
    }

    /// <summary>
    /// Set only for skins unlocked with money; OnBuySkinClick reads it.
    /// </summary>
    ProductShopModel.Item product;

    public void OnBuySkinClick()
    {
        var eventParams = new CustomEventParams();
        eventParams.AddParam("Name", "SkinWindow");
        eventParams.AddParam("Action", "Popup");
        eventParams.AddParam("Skin", currentModel.Name);
        eventParams.AddParam("Coins", PlayerController.Instance.PlayerInfo.Gold);
        eventParams.AddParam("Platinum", PlayerController.Instance.PlayerInfo.Crystals);
        Analytics.CustomEvent("UI", eventParams);

        // Looks up the product by the cached SKU. If the product has store info, a store purchase
        // starts. Separately, the in-game currency payment is tried, and the item is applied only
        // if that payment succeeds.
        var identity = InstancesManager.ProductsManager.GetProduct(product.SKU);

        if (identity != null)
        {
            if (identity.info != null)
            {
                InstancesManager.ProductsManager.Buy(identity);
            }

            if (PlayerController.Instance.PlayerInfo.PayIngameCurrencyForItem(product))
            {
                eventParams = new CustomEventParams();
                eventParams.AddParam("Name", "SkinWindow");
                eventParams.AddParam("Action", "BuySkin");
                eventParams.AddParam("Skin", currentModel.Name);
                eventParams.AddParam("Coins", PlayerController.Instance.PlayerInfo.Gold);
                eventParams.AddParam("Platinum", PlayerController.Instance.PlayerInfo.Crystals);
                Analytics.CustomEvent("UI", eventParams);

                PlayerController.Instance.ApplyShopItem(product);
            }
        }
    }

    public void UpdateBonuses()
    {
        bonusSlots.UpdateSlots();
    }

    public void OnGetButtonClick()
    {
        InstancesManager.WindowsManager.CreateWindow(new ShopWindowStarter(ItemModel.ItemType.Skin, currentModel.Name)).View.Show();
    }

    public void OnIconPress(GameObject go)
    {
        // Both keys come from the icon object's name: an icon named X reads
        // "ID_Text_SkinSkillDescription_X_Title" and "ID_Text_SkinSkillDescription_X".
        var title = LocalizationManager.GetLocalizedString("ID_Text_SkinSkillDescription_" + go.name + "_Title");
        var text = LocalizationManager.GetLocalizedString("ID_Text_SkinSkillDescription_" + go.name);
        toolTip.Show(go, title, text);
    }

    public void OnIconRelease()
    {
        toolTip.Hide();
    }
}
