/*
 * Shows one prize in the chest popup, either as an item or as gold. Init sets up the look for one
 * case or the other and then plays Show, a pop-in tween that scales, fades, turns and slides the
 * prize into place. When the scale tween ends, ShowEnded fades in the text for that case. Hide
 * shrinks and fades the prize, and ShowCoins parses the gold count back from its label.
 */
using UnityEngine;

public class LobbyChestPopupItem : MonoBehaviourEx
{
	public UISprite ImageTop;
	public UISprite Image;
	public UISprite ImageBottom;
	public UISprite ItemImage;
	public UILabel DescriptionLabel;
	public InventoryModel.Item Item;
    public UILabel ItemLevelLabel;

	public UISprite GoldImage;
	public UILabel GoldLabel;

	private float scale = 1f;
	private bool isGoldItem;
    private string lvlString = "ID_Text_Items_Lvl";

    public void Init(InventoryModel.Item item, float scale, bool isGoldItem = false)
	{
		this.isGoldItem = isGoldItem;
		this.scale = scale;
		Item = item;

		ImageTop.gameObject.SetActive(!isGoldItem);
        ImageTop.color = item.Model.QualityType.GetColor();
        ImageBottom.gameObject.SetActive(!isGoldItem);
		ImageBottom.color = item.Model.QualityType.GetColor();
		Image.gameObject.SetActive(!isGoldItem);

		ItemImage.gameObject.SetActive(!isGoldItem);

        var atlas = item.Model.SpriteCollection.UIAtlas();
        if (atlas != null)
        {
            ItemImage.atlas = atlas;
        }

        // Caps the sprite at the slot's earlier height. For example, a sprite that becomes 140
        // high after MakePixelPerfect in a 100-high slot is set back to 100, and its width follows
        // the aspect ratio.
        var previousHeight = ItemImage.height;
        ItemImage.spriteName = item.Model.SpriteName;
        ItemImage.MakePixelPerfect();
        if (ItemImage.height > previousHeight)
        {
            ItemImage.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnHeight;
            ItemImage.height = previousHeight;
        }

        // The labels start hidden; ShowEnded shows them after the pop-in ends.
        DescriptionLabel.gameObject.SetActive(false);
        DescriptionLabel.text = item.Model.Name;
        DescriptionLabel.color = item.Model.QualityType.GetColor();

        ItemLevelLabel.gameObject.SetActive(false);
        if (!isGoldItem && item is BonusInventoryItem)
        {
            // The level shown is RareValue cut to an int.
            ItemLevelLabel.text = string.Format(LocalizationManager.GetLocalizedString(lvlString), (int)(item.Model as BonusItemModel).RareValue);
        }

		GoldImage.gameObject.SetActive(isGoldItem);
		GoldLabel.gameObject.SetActive(false);
		// The count is kept only as label text, and ShowCoins reads it back from there.
		GoldLabel.text = item.Count.ToString();

		Show();
	}

	private void Show()
	{
		var startPosition = this.transform.localPosition;
		LeanTween.cancel(gameObject);
		// Starts at x 0 and 35 units lower, then moves back to the position it had before.
		this.transform.localPosition = new Vector3(0, transform.localPosition.y - 35, transform.localPosition.z);
		var p = 0.75f;
		this.transform.localScale = new Vector3(p, p, p);
		this.UIWidget.alpha = 0;
		LeanTween.scale(this.gameObject, new Vector3(scale, scale, scale), 0.3f).setOnComplete(ShowEnded);
		Tweeners.TweenUIWidgetAlpha(this.UIWidget, 1, 0.3f);
		// Starts turned 330 degrees and turns 30 more, which gives a full turn.
		this.transform.Rotate(Vector3.forward, 330);
		LeanTween.rotateAround(this.gameObject, Vector3.forward, 30, 0.3f).setRepeat(1);
		LeanTween.moveLocal(this.gameObject, startPosition, 0.3f);
	}

	private void ShowEnded()
	{
		if (isGoldItem)
		{
			GoldLabel.gameObject.SetActive(true);
			GoldLabel.alpha = 0;
			Tweeners.TweenUIWidgetAlpha(GoldLabel, 1, 0.1f);
		}
		else
		{
			DescriptionLabel.gameObject.SetActive(true);
			DescriptionLabel.alpha = 0;
			Tweeners.TweenUIWidgetAlpha(DescriptionLabel, 1, 0.1f);

			if (Item is BonusInventoryItem)
			{
				ItemLevelLabel.gameObject.SetActive(true);
				ItemLevelLabel.alpha = 0;
				Tweeners.TweenUIWidgetAlpha(ItemLevelLabel, 1, 0.1f);
			}
		}
	}

	public void Hide()
	{
		LeanTween.cancel(gameObject);
		LeanTween.scale(this.gameObject, Vector3.zero, 0.1f);
		Tweeners.TweenUIWidgetAlpha(this.UIWidget, 0, 0.1f);
	}

	public int ShowCoins()
	{
		// Returns the gold count parsed from the label text.
		return GoldLabel.text.TryGetInt();
	}
}
