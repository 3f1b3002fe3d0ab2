/*
 * Fills the score label with the player's Elo score, inserted into a localized format string, when
 * the window initializes.
 */
using UnityEngine;

public class PVPUnlockView : ViewController
{
    #region Variables
    public UILabel scoreLabel;
    #endregion
    #region ViewController impl
    public override void Init()
    {
        base.Init();
        scoreLabel.text = string.Format(LocalizationManager.GetLocalizedString("ID_Text_PvpUnlock_YourPvpScore", true), PlayerController.Instance.PlayerInfo.EloScore);
    }
	#endregion
}
