/*
 * A combo bonus whose power is a multiplier that starts StartBonus percent above 1 and rises by
 * two percent per level.
 */
using UnityEngine;

public class BonusDoubleCombo : Bonus
{
    public int StartBonus = 5;
    public override BonusTypes Type { get { return BonusTypes.DoubleCombo; } }

    public override string GetPowerDescription(string descr, int lvl)
    {
        string descrLocalized = LocalizationManager.GetLocalizedString(descr);
        // With StartBonus at 5, level 3 gives 1 + (5 + 6) / 100 = 1.11, which the localized text
        // shows as 11.
        return string.Format(descrLocalized, (int)((GetPower(lvl) - 1) * 100f));
    }

    public float GetPower(float lvl)
    {
        return 1f + (StartBonus + 2f * lvl) / 100f;
    }
}
