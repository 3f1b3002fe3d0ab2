/*
 * Tooltip shown beside a bonus item in the list, with its title, description and power text. Show
 * and Hide fade the border alpha with LeanTween: Shown becomes true when a fade-in finishes, and
 * Hide deactivates the object only after its fade-out.
 */
using UnityEngine;

public class SkillTooltip : MonoBehaviourEx
{
	public UIWidget widthWidget;

	public UILabel titleLabel;
	public UILabel descriptionLabel;
	public UILabel powerLabel;

	public UISprite border;

	public bool Shown = false;
	/// <summary>
	/// Seconds for each fade, and also the delay before a fade that starts from zero.
	/// </summary>
	public float timeEffect = 0.2f;

	
    public virtual void Show(BonusPanelItem curItem)
    {
        gameObject.SetActive(true);
		transform.localPosition = GetPos(curItem.gameObject);
		BonusInventoryItem item = curItem.BonusItem;
	    titleLabel.text = LocalizationManager.GetLocalizedString((item.Model as BonusItemModel).GetDefaultLocalizationID(), true);
	    descriptionLabel.text = LocalizationManager.GetLocalizedString((item.Model as BonusItemModel).Description, true);
	    powerLabel.text =
	        (item.Model as BonusItemModel).GetPowerDescription(
	            ControllersContainer.Instance.Game.Bonuses, item);

		// Cancels any running fade, including a pending deactivation from Hide.
		LeanTween.cancel(border.gameObject);
		// From fully transparent, it waits timeEffect and then fades in; otherwise it fades the
		// rest of the way in proportional time, for example alpha 0.5 with 0.2 s takes 0.1 s.
		if (border.alpha == 0)
		{
			LeanTween.delayedCall(border.gameObject, timeEffect,
				() =>
				{
					Tweeners.TweenUIWidgetAlpha(border, 0, 1, timeEffect).setOnComplete(() => { Shown = true; });
				});
		}
		else
		{
			Tweeners.TweenUIWidgetAlpha(border, 1, timeEffect * (1 - border.alpha)).setOnComplete(() => { Shown = true; });
		}
    }

	protected Vector3 GetPos(GameObject go)
	{
		// Target position in the parent's space, moved down by the border height, with x clamped
		// so the tooltip's width stays inside widthWidget.
		Vector2 pos = gameObject.transform.parent.InverseTransformPoint(go.transform.position);
		float x = pos.x;
		float y = pos.y - border.localSize.y;
        
		x = Mathf.Clamp(x,-widthWidget.width/2+GetComponent<UIWidget>().width/2, widthWidget.width/2-GetComponent<UIWidget>().width/2);

		return new Vector3(x, y);
	}

    public virtual void Hide()
    {
		LeanTween.cancel(border.gameObject);
		// Shown stays true until the fade-out finishes.
		Tweeners.TweenUIWidgetAlpha(border, 0, timeEffect).setOnComplete(() =>
		{
			gameObject.SetActive(false);
			Shown = false;
		});
    }
}
