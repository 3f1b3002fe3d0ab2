/*
 * Provides the shoot-speed skill, which applies a shell speed multiplier and a fixed skin speed
 * coefficient on Init. While active, it also swaps the default shell for "SpeedyShell". DeInit
 * resets the shell skin by passing an empty name.
 */
using UnityEngine;

public class BonusShootSpeed : Bonus {

    public int shootSpeedStartBonus = 10;

    #region implemented abstract members of Bonus

    public override BonusTypes Type {
        get {
            return BonusTypes.ShootSpeed;
        }
    }

    public override void Init (bool newGame, bool netGame)
    {
        base.Init (newGame, netGame);

        if(isActive)
        {
            gameController.HeroModifiers.ShellSpeedCoeff = GetPower (lvl);
            // With shootSpeedStartBonus 10 this gives 1 - 0.1 = 0.9.
            gameController.HeroModifiers.SkinSpeedCoeff = 1f - shootSpeedStartBonus / 100f;

            // Only the "default" shell is replaced, so a custom skin shell stays as it is.
            if (gameController.hero.Skin.ShellPrefab == "default") {
                gameController.gun.ShellSkiner.ChangeShell ("SpeedyShell");
            }
        }
    }

    public override string GetPowerDescription(string descr, int lvl)
    {
        string locDescr = LocalizationManager.GetLocalizedString(descr);
        return string.Format(locDescr, Mathf.RoundToInt((GetPower(lvl) - 1) * 100));
    }

    private float GetPower(float lvl)
    {
        // The base bonus plus one percent per level: lvl 5 gives 1 + 15/100 = 1.15, which
        // GetPowerDescription shows as 15.
        return 1f + (shootSpeedStartBonus + lvl) / 100f;
    }

    public override void DeInit ()
    {
        base.DeInit ();
        gameController.gun.ShellSkiner.ChangeShell (string.Empty);
    }

    #endregion
}
