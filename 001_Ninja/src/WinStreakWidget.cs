/*
 * Toggles between the streak display (cat, stars and a localized count) and a no-streak image.
 */
using UnityEngine;

public class WinStreakWidget : MonoBehaviourEx 
{
    public UISprite CatImage;
    public UILabel StreakCountLabel;
    public UISprite NoWinStreakImage;
    public GameObject starsGameObject;

    public void ShowWinStreak(int streakAmount)
    {
        // Only exactly zero counts as no streak; any other value, including a negative one, shows
        // the count.
        if (streakAmount == 0)
        {
            ShowNoStreak();
        }
        else
        {
            CatImage.gameObject.SetActive(true);
            StreakCountLabel.gameObject.SetActive(true);
            StreakCountLabel.text = string.Format(LocalizationManager.GetLocalizedString("ID_Text_LobbyWindow_WinStreak", true), streakAmount);
            NoWinStreakImage.gameObject.SetActive(false);
            starsGameObject.SetActive(true);
        }
    }

    public void ShowNoStreak()
    {
        CatImage.gameObject.SetActive(false);
        StreakCountLabel.gameObject.SetActive(false);
        NoWinStreakImage.gameObject.SetActive(true);
        starsGameObject.SetActive(false);
    }
}
