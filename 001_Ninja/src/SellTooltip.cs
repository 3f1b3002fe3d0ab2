/*
 * Shows the sale price of a bonus item and adds gold when Sell is called; a static switch keeps it
 * hidden, and focus marks a drag-over.
 */
using UnityEngine;
using DevToDev;

public class SellTooltip : MonoBehaviourEx
{
	public static bool disableSelling = false;

	public UILabel price;
	public GameObject focus;

	private BonusInventoryItem curItem;

    public void Show(BonusInventoryItem item)
    {
        curItem = item;
		if (!disableSelling)
		{
			gameObject.SetActive(true);
			price.text = GetSellPrice(item.Value).ToString();
		}
		else
		{
			gameObject.SetActive(false);
		}
    }

	private int GetSellPrice(float value)
	{
		// Rounded value times 50: a value of 2.6 rounds to 3 and sells for 150.
		return Mathf.RoundToInt(curItem.Value) * 50;
	}

	public void Sell()
    {
		PlayerController.Instance.PlayerInfo.Gold += GetSellPrice(curItem.Value);
        Hide();
    }

    public void Hide()
    {
        gameObject.SetActive(false);
		OnDragOut();
    }

	public void OnDragOver()
	{
		focus.SetActive(true);
	}

	public void OnDragOut()
	{
		focus.SetActive(false);
	}
}
