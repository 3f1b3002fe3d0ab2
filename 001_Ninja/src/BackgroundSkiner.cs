/*
 * Replaces a background object with a freshly loaded prefab whenever its name changes, then colors
 * it from the skin settings. OnPathChanged rebuilds the object and calls OnChangeBackgroundColor.
 * That method also runs alone on color events and needs skinSettings already loaded by a rebuild.
 */
using UnityEngine;

public class BackgroundSkiner : Skiner
{
    public GameObject skinObject;

    protected override string Path
    {
        get { return PathElement; }
    }

    protected SkinsSettingsModel skinSettings;

    /// <summary>
    /// With an unchanged prefab the color fades from lastColor, for example from white to red over
    /// half a second. lastColor then takes the new color.
    /// </summary>
    protected Color lastColor = Color.white;
    protected string lastPath = string.Empty;


    protected override void OnPathChanged()
    {
        if (skinSettings == null)
            skinSettings = CurrentGameState.Instance.GetModel<SkinsSettingsModel>("Settings.SkinsSettings");

        GameObject skinSource = GetPrefab();

        GameObject skinObj = Instantiate<GameObject>(skinSource, skinObject.transform.position, skinObject.transform.rotation);

        SceneLayer.AddNewGameObject(skinObj);
        skinObj.transform.parent = skinObject.transform.parent;
        Destroy(skinObject.gameObject);

        skinObject = skinObj;

        // lastPath is updated after the color step, so a changed prefab starts at the current color.
        OnChangeBackgroundColor();

        lastPath = Path;
    }

    protected override void OnChangeBackgroundColor()
    {
        ColorSkiner cSkiner = skinObject.GetComponent<ColorSkiner>();

        if (cSkiner != null)
        {
            cSkiner.SetColor(lastPath == Path ? lastColor : skinSettings.CurrentBackgroundColor, skinSettings.CurrentBackgroundColor);
        }

        lastColor = skinSettings.CurrentBackgroundColor;
    }
}
