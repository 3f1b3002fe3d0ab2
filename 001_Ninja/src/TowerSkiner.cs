/*
 * Background skiner for the tower that also drives the TowerMiddlePoint on the current skin
 * object. It repositions that point after each swap and forwards show and hide requests to it.
 */
using UnityEngine;

public class TowerSkiner : BackgroundSkiner
{
    protected override void OnPathChanged()
    {
        base.OnPathChanged();
        // The new skin object starts at its prefab position, so its middle point is aligned to the
        // tower's after the base rebuild.
        UpdateMiddlePointPos();
    }

    public void SetMiddlePointActive(bool active)
    {
        if (skinObject != null)
        {
            TowerMiddlePoint tMP = skinObject.GetComponent<TowerMiddlePoint>();
            if (tMP != null)
                tMP.SetMiddlePointActive(active);
        }
    }

    public void UpdateMiddlePointPos()
    {
        if (skinObject != null)
        {
            TowerMiddlePoint tMP = skinObject.GetComponent<TowerMiddlePoint>();
            if (tMP != null)
                tMP.PositionMiddlePoint(SceneLayerHelper.GameController(this.SceneLayer).tower.middlePoint);
        }
    }
}
