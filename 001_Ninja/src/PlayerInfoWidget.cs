/*
 * Shows the player's avatar, name, level and XP progress. Init subscribes to experience and level
 * changes so both refresh live, and DeInit must remove those handlers.
 */
using UnityEngine;

public class PlayerInfoWidget : MonoBehaviourEx {
	public UISprite avatarImage;
	public UILabel nameLabel;
	public UILabel levelLabel;
	public UISlider xpSlider;
	int levelsCount;

	public PlayerInfoWidget() {
	}

	/// <summary>
	/// levelsCount shifts the shown level back, so 1 shows the current level and 3 shows two levels
	/// lower.
	/// </summary>
	public void Init(int levelsCount = 1) {
		this.levelsCount = levelsCount;
		avatarImage.spriteName = PlayerController.Instance.PlayerInfo.Avatar;
		nameLabel.text = PlayerController.Instance.PlayerInfo.Name;
		PlayerController.Instance.PlayerInfo.OnExperienceChanged += PlayerInfo_OnExperienceChanged;
		PlayerController.Instance.PlayerInfo.OnLevelChanged += PlayerInfo_OnLevelChanged;
		UpdateExperience();
	}

	void PlayerInfo_OnLevelChanged(int levelsGained)
	{
		UpdateExperience();
	}

	void PlayerInfo_OnExperienceChanged() {
		UpdateExperience();
	}

	void UpdateExperience() {
		var playerInfo = PlayerController.Instance.PlayerInfo;
		// The level label and the slider are optional and are skipped when they are not assigned.
		if(levelLabel != null)
			levelLabel.text = (playerInfo.Level - levelsCount + 1).ToString();

		if(xpSlider != null) {
			// Progress within the current level: for example 150 XP between thresholds of 100 and
			// 200 gives (150 - 100) / (200 - 100) = 0.5.
			xpSlider.value = (float)(playerInfo.Experience - playerInfo.Settings.GetXPForLevel(playerInfo.Level)) / (playerInfo.Settings.GetXPForLevel(playerInfo.Level + 1) - playerInfo.Settings.GetXPForLevel(playerInfo.Level));
		}
	}

	public void OnXPCheatClick() {
	}

	public void DeInit(bool fromDestroy) {
		PlayerController.Instance.PlayerInfo.OnExperienceChanged -= PlayerInfo_OnExperienceChanged;
		PlayerController.Instance.PlayerInfo.OnLevelChanged -= PlayerInfo_OnLevelChanged;
	}
}
