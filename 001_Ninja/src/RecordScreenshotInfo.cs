/*
 * Fills a record-result card with localized labels and score values, places a copy of the current
 * hero skin on it and captures it as an image. Create spawns the prefab once. Init, called from
 * InstantiatePrefab, grabs the hero skiner before any MakeScreenshot call. Awake and OnDestroy
 * keep the static instance in step with the live object.
 */
using Ninja;
using UnityEngine;

public class RecordScreenshotInfo : ScreenshotInfo
{
    public GameObject hero;

    public TextMesh scoresLabel;
    public TextMesh scoresValueLabel;

    public TextMesh accuracyLabel;
    public TextMesh accuracyValueLabel;

    public TextMesh comboLabel;
    public TextMesh comboValueLabel;

    public TextMesh bossLabel;
    public TextMesh bossValueLabel;

    public TextMesh scoreLabel;
    public TextMesh scoreValueLabel;

    public TextMesh xpLabel;
    public TextMesh xpValueLabel;

    public TextMesh golLabel;
    public TextMesh goldValueLabel;

    public TextMesh xpBonusLabel;
    public TextMesh xpBonusValueLabel;

    public TextMesh newTopLabel;

    public GameObject skillDoubleComboGO;

    protected HeroSkiner heroSkiner;

    protected static RecordScreenshotInfo instance;

    public static RecordScreenshotInfo Instance
    {
        get { return instance; }
    }

    public static void Create(Game gameController)
    {
        if (instance == null)
            InstantiatePrefab(gameController, gameController.recordScreenshotPrefab);

    }

    protected override void Awake()
    {
        base.Awake();

        instance = this;
    }

    protected override void Init(Game gameController)
    {
        base.Init(gameController);

        // The skiner is read from the gun, so the card shows whichever hero prefab that skiner
        // currently resolves.
        heroSkiner = gameController.gun.HeroSkiner;
    }

    public void MakeScreenshot(SkinModel skin, RecordScore recordScore)
    {
        scoreLabel.text = LocalizationManager.GetLocalizedString("ID_Text_NewTopValueWindow_Scores", true);

        scoreValueLabel.text = recordScore.ScoreValue.ToString();
        // The localized accuracy text is a format template that receives the accuracy figure. The
        // value label shows the points it earned, prefixed with a plus sign.
        accuracyLabel.text = string.Format(LocalizationManager.GetLocalizedString("ID_Text_Elo_Accuracy", true), recordScore.Accuracy.ToString());
        accuracyValueLabel.text = "+" + recordScore.AccuracyValue.ToString();
        // The combo text comes through InstancesManager's localizer, with the combo count filled
        // into its template.
        comboLabel.text = string.Format(InstancesManager.LocalizationManager.GetLocalizedStringUseID("ID_Text_Elo_MaxCombo", true), recordScore.Combo);
        comboValueLabel.text = "+" + recordScore.ComboValue.ToString();
        
        // When Boss equals 0, both the boss label and its value are hidden and the value text is
        // left as it was. Any nonzero Boss shows them, for example "+250" for a BossValue of 250.
        bossLabel.gameObject.SetActive(recordScore.Boss != 0);

        bossLabel.text = LocalizationManager.GetLocalizedString("ID_Text_NewTopValueWindow_BossBonus", true);

        bossValueLabel.gameObject.SetActive(recordScore.Boss != 0);
        
        if (recordScore.Boss != 0)
        {            
            bossValueLabel.text = "+" + recordScore.BossValue.ToString();
        }
          
        newTopLabel.text = LocalizationManager.GetLocalizedString("ID_Text_NewTopValueWindow_NewTop", true);
        scoresLabel.text = LocalizationManager.GetLocalizedString("ID_Text_NewTopValueWindow_TotalScores", true);
        scoresValueLabel.text = recordScore.ScoresValue.ToString();
        xpLabel.text = LocalizationManager.GetLocalizedString("ID_Text_NewTopValueWindow_XP", true);
        xpValueLabel.text = recordScore.XpValue.ToString();

        // The XP bonus value is filled only when double combo is set, while its label text is
        // written either way.
        skillDoubleComboGO.gameObject.SetActive(recordScore.SkillDoubleCombo);

        if(recordScore.SkillDoubleCombo)
        {
            xpBonusValueLabel.text = "+" + recordScore.XpBonusValue.ToString();
        }

        xpBonusLabel.text = LocalizationManager.GetLocalizedString("ID_Text_NewTopValueWindow_XPBonus", true);
        golLabel.text = LocalizationManager.GetLocalizedString("ID_Text_NewTopValueWindow_Gold", true);
         
        goldValueLabel.text = recordScore.GoldValue.ToString();

        // The returned clone is not kept. It sits beside the hero placeholder under the same
        // parent, with the same position, rotation and scale.
        InstantiateSkiner(hero, heroSkiner);

        MakeScreenshot();
    }

    /// <summary>
    /// Clones a skiner's current prefab onto a placeholder's transform. Unlike the skiners' own
    /// swaps, it neither destroys the placeholder nor registers the clone with the scene layer.
    /// </summary>
    GameObject InstantiateSkiner(GameObject go, Skiner skiner)
    {
        GameObject skinSource = skiner.GetPrefab();

        GameObject skinObject = Instantiate<GameObject>(skinSource, go.transform.position, go.transform.rotation);

        skinObject.transform.parent = go.transform.parent;
        skinObject.transform.localScale = go.transform.localScale;

        return skinObject;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        instance = null;
    }
}
