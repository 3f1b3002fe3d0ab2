/*
 * One row in the daily missions table, showing a quest's task, progress and reward. A done quest
 * gets the done marker and tells the owning DailyMissions to refresh its icon; a second later the
 * row dims and recenters its task text. Clicking a done row shrinks and fades it, flies the reward
 * coins out from the row, removes the row and its quest through DailyMissions, and raises
 * OnGetRewardClick.
 */
using Engine.Source.Commons.Tweeners;
using Engine.Source.Components.Gui;
using UnityEngine;

public class MissionLine : MonoBehaviourEx
{
    public UISprite DoneIcon;
    public UILabel CounterLabel;
    public UILabel TaskLabel;
    public UILabel RewardLabel;
    public UISprite GoldIcon;
    public UISprite CrystalIcon;
    public GameObject GetRewardButton;
    public GameObject ButtonBackground;

    public event System.Action OnGetRewardClick;

    private DailyMissions dailyMissions;
    private QuestModel quest;

    public QuestModel Quest
    {
        get { return quest; }
    }

    public void Init(DailyMissions dailyMissions, QuestModel quest)
    {
        this.dailyMissions = dailyMissions;
        this.quest = quest;

        gameObject.SetActive(true);
        DoneIcon.gameObject.SetActive(false);
        TaskLabel.text = quest.GetQuestDescription();
        CounterLabel.text = string.Format("{0}/{1}", quest.GetValue(), quest.GetSettingsValue());
        RewardLabel.text = quest.MinAchieveReward.ToString();
        GoldIcon.gameObject.SetActive(!quest.IsCrystals);
        CrystalIcon.gameObject.SetActive(quest.IsCrystals);
        ButtonBackground.SetActive(false);

        if (quest.IsDone())
        {
            MarkAsDone();
        }
    }

    private void MarkAsDone()
    {
        DoneIcon.gameObject.SetActive(true);
        CounterLabel.gameObject.SetActive(false);
        ButtonBackground.SetActive(true);

        // The label shows MinAchieveReward, while GetReward pays GetCurrentReward.
        RewardLabel.text = "+" + quest.MinAchieveReward;

        dailyMissions.UpdateHasDoneIcon();

        LeanTween.delayedCall(gameObject, CenterTask, 1);
    }

    private void CenterTask()
    {
        TaskLabel.alpha = 0.5f;
        TaskLabel.transform.localPosition = TaskLabel.transform.localPosition.Y(0);
    }

    public void OnClick()
    {
        // Clicks on rows that are not yet done do nothing.
        if(quest.IsDone())
        {
            PlayHideAnimation(0.3f);
        }
    }

    public void OnCheatClick()
    {
    }

    private void PlayHideAnimation(float time = 0.3f)
    {
        // Cancels any tweens on the row first, including the pending CenterTask call.
        LeanTween.cancel(gameObject);

        Tweeners.TweenUIWidgetAlpha(this.UIWidget, 1, 0, time);
        LeanTween.scale(gameObject, Vector3.one * 0.3f, time).setOnComplete(() =>
        {
            GetReward();
        });
    }

    public void GetReward()
    {
        Ninja.Game.StandaloneInstance.MainMenuView.currenciesInfoWidget.ShowCoins(transform, quest.GetCurrentReward(), quest.IsCrystals);
        var parameters = new DevToDev.CustomEventParams();
        parameters.AddParam("Coins", PlayerController.Instance.PlayerInfo.Gold);
        parameters.AddParam("Platinum", PlayerController.Instance.PlayerInfo.Crystals);
        DevToDev.Analytics.CustomEvent("Quest_Reward", parameters);

        // RemoveQuest destroys this object with Destroy, which takes effect at the end of the
        // frame, so the event raised afterwards still runs on a live object.
        dailyMissions.RemoveQuest(this);

        if (OnGetRewardClick != null)
            OnGetRewardClick();
    }
}
