/*
 * At Awake, widens the attached UIGrid's cells by CellWidthAdd only when the screen ratio is below
 * 0.5625; otherwise, or without a grid, nothing changes.
 */
using UnityEngine;

public class IPhoneXGridFixer : MonoBehaviour {

    public float CellWidthAdd;

    void Awake() {
        if(Extensions.GetScreenRatio() >= 0.5625f) {
            return;
        }
        var grid = gameObject.GetComponent<UIGrid>();
        if(grid == null) {
            return;
        }
        grid.cellWidth += CellWidthAdd;
    }
}
