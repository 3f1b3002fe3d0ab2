/*
 * Switches the UIGrid on this GameObject to two items per line above two children and to one
 * otherwise, repositioning only when that changes, and for odd counts moves the first child to x =
 * 0; RestyleGrid needs OnEnable to have fetched the grid.
 */
using UnityEngine;

public class OpenChestGrid : MonoBehaviourEx
{
	public bool CenterUncompletedRow = true;

	UIGrid grid;

	void OnEnable()
	{
		grid = GetComponent<UIGrid>();
	}

	public void RestyleGrid()
	{
		if (grid.transform.childCount > 2)
		{
			if (grid.maxPerLine == 1)
			{
				grid.maxPerLine = 2;
				grid.Reposition();
			}
		}
		else
		{
			if (grid.maxPerLine == 2)
			{
				grid.maxPerLine = 1;
				grid.Reposition();
			}
		}

		if (CenterUncompletedRow && grid.transform.childCount % 2 != 0)
		{
			Vector3 position0 = grid.transform.GetChild(0).localPosition;
			grid.transform.GetChild(0).localPosition += new Vector3(-position0.x, 0, 0);
		}
	}
}
