/*
 * Drives one prize card in the chest-opening view: Init styles it from the item model and starts a
 * chain of LeanTween steps. The chain runs ScrollTweens, which scales up and moves the view's
 * shared scroll animation onto the card, then PrizeTweens, PrizeRollout and RolloutFinished, each
 * started by the previous tween's completion or a delayed call. RolloutFinished hands control back
 * to the view, either to show the get button for ad items or to report the rollout as done.
 * CheckItemIsDuplicate marks duplicate skin modifications and sets the gold reward that
 * HideDuplicate and ShowCoins later reveal.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class OpenChestItem : MonoBehaviourEx
{
	public InventoryModel.Item Item;
	public bool IsLocked;
	public bool IsDuplicate;
	public bool IsAdsItem;

	OpenChestView view;

	public UISprite ImageTop;
	public UISprite Image;
	public UISprite ImageBottom;
	public UISprite ItemImage;

	public UILabel Description;
	public UIPanel FadePanel;

	public UISprite GoldHandfulSprite;
	public UILabel GoldHandfulLabel;
	public UILabel DuplicateLabel;

	/// <summary>
	/// The longer side of the item image is set to this many pixels.
	/// </summary>
	const int maxDimension = 120;

	public void Init(OpenChestView view, InventoryModel.Item item, bool isAdsItem = false)
	{
		this.view = view;
		Item = item;
		IsAdsItem = isAdsItem;

		transform.localScale = Vector3.zero;

		Color32 color = item.Model.QualityType.GetColor();

		ImageTop.color = color;
		Image.transform.localScale = Vector3.one;
		Image.color = Color.white;
		ImageBottom.color = color;
		Description.color = color;

		if (item.Model.SpriteCollection.UIAtlas() != null)
		{
			ItemImage.atlas = item.Model.SpriteCollection.UIAtlas();
		}
		ItemImage.spriteName = item.Model.SpriteName;
		ItemImage.alpha = 1;

		// set itemimage size
		UISpriteData atlasSprite = ItemImage.GetAtlasSprite();
		// Starts from the atlas sprite's native size; the longer side picks the aspect source and
		// is then set to 120, with the other side left to keepAspectRatio, and square sprites
		// count as wide.
		ItemImage.height = atlasSprite.height;
		ItemImage.width = atlasSprite.width;
		ItemImage.keepAspectRatio = atlasSprite.height > atlasSprite.width ? UIWidget.AspectRatioSource.BasedOnHeight : UIWidget.AspectRatioSource.BasedOnWidth;

		if (ItemImage.keepAspectRatio == UIWidget.AspectRatioSource.BasedOnHeight)
		{
			ItemImage.height = maxDimension;
		}
		else if (ItemImage.keepAspectRatio == UIWidget.AspectRatioSource.BasedOnWidth)
		{
			ItemImage.width = maxDimension;
		}

		ItemImage.Update();

		// set description text
		Description.text = LocalizationManager.GetLocalizedString(item.Model.GetDefaultLocalizationID());

		// Counts above one go before the name, e.g. 3 gives "3 " followed by the localized name.
		if( item.Count > 1 ) {
			Description.text = item.Count.ToString() + " " + Description.text;
		}

		GoldHandfulSprite.gameObject.SetActive(false);

		ScrollTweens();
	}

	private void ScrollTweens()
	{
		// The template card supplies the laid-out positions the animations aim for.
		OpenChestItem templateItem = view.PrizeItemTemplate.GetComponent<OpenChestItem>();

		view.ScrollSpineWidget.transform.localScale = Vector3.zero;
		view.ScrollSpineWidget.transform.position = Vector3.zero;

		view.ScrollSpineWidget.AnimationState.SetAnimation(0, "open", false);
		LeanTween.scale(view.ScrollSpineWidget.gameObject, Vector3.one, 0.2f).setDelay(0.5f);
		view.ScrollSpineWidget.transform.localPosition += new Vector3(0,templateItem.ImageTop.transform.position.y,0);
		// The card is at full scale only while the move target is read, so ImageTop's world
		// position is not collapsed onto the card's pivot by a zero scale; it is hidden again
		// right after.
		transform.localScale = Vector3.one;
		LeanTween.move(view.ScrollSpineWidget.gameObject, ImageTop.transform.position, 0.2f).setDelay(0.5f)
			.setOnComplete(() =>
				{
					PrizeTweens(templateItem);
				});
		transform.localScale = Vector3.zero;
	}

	private void PrizeTweens(OpenChestItem templateItem)
	{
		transform.localScale = Vector3.one;
		// Image and ImageBottom are pushed up above their rest places so PrizeRollout can slide
		// them back down over one second, Image to local y 0 and ImageBottom to the template's y.
		Image.transform.localPosition += new Vector3(0, Image.height + 5, 0);
		ImageBottom.transform.localPosition += new Vector3(0, Image.height + 10, 0);

		FadePanel.gameObject.SetActive(false);
		Description.alpha = 0;
		LeanTween.delayedCall(gameObject, 1, () =>
				{
					PrizeRollout(templateItem);
				});
	}

	private void PrizeRollout(OpenChestItem templateItem)
	{
		FadePanel.gameObject.SetActive(true);
		LeanTween.moveLocalY(Image.gameObject, 0, 1);
		LeanTween.moveLocalY(ImageBottom.gameObject, templateItem.ImageBottom.transform.localPosition.y, 1);
		LeanTween.alphaWidget(Description, 1, 0.5f).setDelay(0.5f).setOnComplete(() =>
				{
					RolloutFinished(templateItem);
				});

		view.PrizeRaysWidget.transform.position = transform.position;
		LeanTween.alphaWidget(view.PrizeRaysWidget, 1, 0.5f).setDelay(0.5f);
	}

	private void RolloutFinished(OpenChestItem templateItem)
	{
		FadePanel.depth--;
		FadePanel.Refresh();
		// Ad items wait for the get button; with a duplicate, the card starts sliding away at 0.5
		// s and the button appears at 1.5 s. Other items report to the view straight away.
		if (IsAdsItem)
		{
			if (IsDuplicate)
			{
				LeanTween.delayedCall(0.5f, () =>
					{
						HideDuplicate(1.5f, 0f);
					});

				LeanTween.delayedCall(1.5f, () =>
					{
						view.ShowGetButton();
					});
			}
			else
			{
				view.ShowGetButton();
			}
		}
		else
		{
			view.OnPrizeRolloutFinished();
		}

		// The rays stay lit for 5 s, then fade out over 2 s.
		LeanTween.alphaWidget(view.PrizeRaysWidget, 0f, 2f).setDelay(5f);
	}

	public void StopAllTweens()
	{
		// Only tweens on this card's own objects are cancelled; unlike Reset, the view's scroll
		// and rays widgets keep running.
		LeanTween.cancel(gameObject);
		LeanTween.cancel(ImageTop.gameObject);
		LeanTween.cancel(Image.gameObject);
		LeanTween.cancel(ImageBottom.gameObject);
		LeanTween.cancel(ItemImage.gameObject);
		LeanTween.cancel(Description.gameObject);
	}

	public void Reset()
	{
		StopAllTweens();
		LeanTween.cancel(view.ScrollSpineWidget.gameObject);
		LeanTween.cancel(view.PrizeRaysWidget.gameObject);

		OpenChestItem templateItem = view.PrizeItemTemplate.GetComponent<OpenChestItem>();

		FadePanel.gameObject.SetActive(true);
		// Restores the rest layout from the template card: Image and ItemImage by world position,
		// ImageBottom by local position.
		Image.transform.position = templateItem.Image.transform.position;
		ItemImage.transform.position = templateItem.ItemImage.transform.position;
		ImageBottom.transform.localPosition = templateItem.ImageBottom.transform.localPosition;
		Description.alpha = 1;
		view.PrizeRaysWidget.alpha = 0;
	}

	public bool CheckItemIsDuplicate()
	{
		// Only skin modifications can be duplicates; the match is by ItemName against the player's
		// skin modifications.
		if (Item.Model.Type != ItemModel.ItemType.SkinModification)
		{
			return false;
		}

		if (PlayerController.Instance.Inventory.SkinModifications.Find( e => e.ItemName.Equals(Item.ItemName) ) != null)
		{
			IsDuplicate = true;

			DuplicateLabel.gameObject.SetActive(true);
			GoldHandfulSprite.gameObject.SetActive(true);

			int goldValue = CurrentGameState.Instance.GetModel<PricesModel>(PricesModel.Path).GoldRewardFromDuplicateItem;
			// The reward scales with quality: the base duplicate reward times the quality's
			// integer value, e.g. 50 times 3 gives 150.
			GoldHandfulLabel.text = (goldValue * (int)Item.Model.QualityType).ToString();
			return true;
		}

		return false;
	}

	public void HideDuplicate(float moveTime, float delay)
	{
		Tweeners.TweenUIWidgetAlpha(Description, 0f, 0.1f);

		// Reparenting to FadePanel makes these parts move with it, leaving the rest of the card
		// behind.
		DuplicateLabel.transform.parent = FadePanel.transform;
		ImageBottom.transform.parent = FadePanel.transform;
		ImageTop.transform.parent = FadePanel.transform;

		const float offset = 400f;
		LeanTweenType type = LeanTweenType.easeInQuad;
		float x = transform.localPosition.x;
		// A card within 3 units of x = 0 counts as the middle column: above the centre it moves up
		// 400, otherwise right 800; cards to the right move right 400 and cards to the left move
		// left 400.
		if (x < 3 && x > -3)
		{
			float y = transform.localPosition.y;
			if (y > 0)
			{
				LeanTween.moveLocalY(FadePanel.gameObject, y + offset, moveTime).setEase(type).setDelay(delay);
			}
			else
			{
				LeanTween.moveLocalX(FadePanel.gameObject, x + offset * 2, moveTime).setEase(type).setDelay(delay);
			}
		}
		else if (x >= 3)
		{
			LeanTween.moveLocalX(FadePanel.gameObject, x + offset, moveTime).setEase(type).setDelay(delay);
		}
		else if (x <= -3)
		{
			LeanTween.moveLocalX(FadePanel.gameObject, x - offset, moveTime).setEase(type).setDelay(delay);
		}
	}

	public int ShowCoins()
	{
		Tweeners.TweenUIWidgetAlpha(GoldHandfulSprite, 0f, 0.5f);
		// Returns the gold that CheckItemIsDuplicate wrote into GoldHandfulLabel, parsed back from
		// its text.
		return GoldHandfulLabel.text.TryGetInt();
	}

	public void ShowAsLocked()
	{
		// A locked card is also flagged as an ad item and shown grey, with the item image and
		// description hidden.
		IsAdsItem = true;
		IsLocked = true;

		ImageTop.color = Color.gray;
		Image.color = Color.gray;
		ImageBottom.color = Color.gray;
		ItemImage.alpha = 0;
		Description.alpha = 0;

		Image.transform.parent = transform;

		GoldHandfulSprite.gameObject.SetActive(false);
	}
}
