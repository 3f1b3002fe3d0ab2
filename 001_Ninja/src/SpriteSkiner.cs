/*
 * Replaces the skin sprite object with a fresh instance of the loaded prefab at the same place and
 * parent, then reapplies the sorting order.
 */
using UnityEngine;

public abstract class SpriteSkiner : Skiner
{
    public tk2dSprite SkinSprite;

    public int tk2dOrderInLayer = 0;

    protected override void OnPathChanged()
    {
        GameObject skinSource = GetPrefab();

        GameObject skinObj = Instantiate<GameObject>(skinSource, SkinSprite.transform.position, SkinSprite.transform.rotation);

        SceneLayer.AddNewGameObject(skinObj);
        skinObj.transform.parent = SkinSprite.transform.parent;
        Destroy(SkinSprite.gameObject);

        // The prefab root must hold a tk2dSprite. Its sorting order is set again because the new
        // instance carries the prefab's own order.
        SkinSprite = skinObj.GetComponent<tk2dSprite>();
        SkinSprite.SortingOrder = tk2dOrderInLayer;
    }

    public tk2dSprite GetSprite()
    {
        return SkinSprite;
    }
}
