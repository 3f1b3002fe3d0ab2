/*
 * Replaces the hero object with the prefab named by the current skin, then reapplies that skin's
 * attachment modifications to the new instance.
 */
using UnityEngine;

public class HeroSkiner : Skiner
{
    public GameObject skinObject;

    protected SkinModel currentSkin
    {
        get
        {
            // PathElement is the skin ID and the model lives under SkinModel.Path, so the prefab
            // name is looked up again on each read of Path.
            string path = SkinModel.Path + "." + PathElement;

            return CurrentGameState.Instance.GetModel<SkinModel>(path);
        }
    }

    protected override string Path
    {
        get { return currentSkin.HeroPrefab; }
    }

    protected override void OnPathChanged()
    {
        GameObject skinSource = GetPrefab();

        GameObject skinObj = Instantiate<GameObject>(skinSource, skinObject.transform.position, skinObject.transform.rotation);

        SceneLayer.AddNewGameObject(skinObj);
        skinObj.transform.parent = skinObject.transform.parent;
        Destroy(skinObject.gameObject);

        skinObject = skinObj;

        // Modifications must follow the swap, since they target the new object's skeleton.
        UpdateModifications();
    }

    public void UpdateModifications()
    {
        HeroSkinerModification skinMod = skinObject.GetComponent<HeroSkinerModification>();
        if(skinMod != null)
            skinMod.SetModifications(currentSkin);
    }
}
