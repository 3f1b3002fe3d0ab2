/*
 * Single-instance screenshot card that shows a new skin's hero sprite and localized name, then
 * captures the image through the base class.
 */
using Ninja;
using UnityEngine;

public class NewSkinScreenshotInfo : ScreenshotInfo
{
    public tk2dSprite hero;
    public TextMesh heroName;

    protected static NewSkinScreenshotInfo instance;

    public static NewSkinScreenshotInfo Instance
    {
        get { return instance; }
    }

    public static void Create(Game gameController)
    {
        // Awake sets instance, so a second call after creation does nothing until the card is
        // destroyed.
        if (instance == null)
            InstantiatePrefab(gameController, gameController.newSkinScreenshotPrefab);

    }

    protected override void Awake()
    {
        base.Awake();

        instance = this;
    }

    public void MakeScreenshot(SkinModel skin)
    {
        hero.SetSprite(skin.HeroPrefab);

        heroName.text = AdjustString(LocalizationManager.GetLocalizedString(skin.GetDefaultLocalizationID(), true), 16);

        MakeScreenshot();
    }

    string AdjustString(string str, int limit)
    {
        // Names over 16 characters get one word per line, for example 19 characters with three
        // spaces become four lines.
        if (str.Length <= limit)
            return str;
        return str.Replace(" ", "\n");
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        instance = null;
    }
}
