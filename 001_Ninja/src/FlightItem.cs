/*
 * Shows an item's sprite flying out in a short random burst and then back to its parent's origin,
 * after which the item is credited to the player and the object destroys itself. Each Init
 * overload sets the sprite and the optional source item, then starts a chain of LeanTween
 * completion callbacks: FlightRandom, then FlightToTarget, then EndOfAnimation. OnDisable cuts the
 * chain short but still credits the item.
 */
using System;
using UnityEngine;

public class FlightItem : MonoBehaviourEx
{
    public UISprite ItemImage;
    public int minRandomRadius;
    public int maxRandomRadius;
    [NonSerialized]
    public ProductShopModel.Item ShopItem;
    [NonSerialized]
    public InventoryModel.Item InvItem;
    bool isAnimationEnded;

    public void Init(ProductShopModel.Item shopItem)
    {
        ShopItem = shopItem;
        ItemImage.spriteName = shopItem.AssignedItemModel.Model.SpriteName;
        FlightRandom();
    }

    public void Init(InventoryModel.Item invItem)
    {
        InvItem = invItem;
        ItemImage.spriteName = invItem.Model.SpriteName;
        FlightRandom();
    }

    public void Init(string spriteName)
    {
        ItemImage.spriteName = spriteName;
        FlightRandom();
    }

    void FlightRandom()
    {
        float delay = Randomizer.GetRandValue(0.01f, 0.1f);
        float duration = Randomizer.GetRandValue(0.1f, 0.2f);
        // Each axis gets a value between minRandomRadius and maxRandomRadius multiplied by
        // GetRandOneMinusOne, so each item bursts in its own direction.
        var offset = new Vector3(Randomizer.GetRandValue(minRandomRadius, maxRandomRadius) * Randomizer.GetRandOneMinusOne(),
            Randomizer.GetRandValue(minRandomRadius, maxRandomRadius) * Randomizer.GetRandOneMinusOne());
        LeanTween.moveLocal(gameObject, transform.localPosition + offset, duration).setEase(LeanTweenType.easeOutQuad).setDelay(delay).setOnComplete(FlightToTarget);
    }

    void FlightToTarget()
    {
        float delay = Randomizer.GetRandValue(0.05f, 0.1f);
        float duration = Randomizer.GetRandValue(0.4f, 0.6f);
        // Vector3.zero in local space is the parent's origin, so the item always lands on whatever
        // object it is parented to.
        LeanTween.moveLocal(gameObject, Vector3.zero, duration).setEase(LeanTweenType.easeInQuad).setDelay(delay).setOnComplete(EndOfAnimation);
    }

    void EndOfAnimation()
    {
        // The item is applied before the flag is set. Destroy then triggers OnDisable, which sees
        // the flag and skips a second apply.
        ApplyItem();
        isAnimationEnded = true;
        Destroy(gameObject);
    }

    void ApplyItem()
    {
        // ShopItem takes priority if both are set. An inventory item applies its Model once per
        // unit of Count. The sprite-only Init applies nothing.
        if (ShopItem != null)
            PlayerController.Instance.ApplyShopItem(ShopItem);
        else if (InvItem != null)
            for (int i = 0; i < InvItem.Count; i++)
                PlayerController.Instance.ApplyShopItem(InvItem.Model);
    }

    void OnDisable()
    {
        LeanTween.cancel(gameObject);
        // If disabled mid-flight, the item is still applied, once; isAnimationEnded stops it being
        // applied again after a normal finish or a later disable.
        if (!isAnimationEnded)
            ApplyItem();
        isAnimationEnded = true;
    }
}
