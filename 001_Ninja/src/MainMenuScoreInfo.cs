/*
 * Shows the main menu's score block and starts sharing a record screenshot. The block is either a
 * new-record panel with the score just made, or the best score and network rating. UpdateInfo
 * stores the menu view and subscribes to rating changes, removing any earlier subscription first;
 * DeInit unsubscribes and clears the view. Sharing runs in two steps: the button creates the
 * screenshot helper and requests a shot, and its callback opens the sharing window over the menu
 * view.
 */
using Engine.Source.Commons.Components;
using Engine.Source.Components.Gui;
using UnityEngine;

public class MainMenuScoreInfo : MonoBehaviourEx
{
    public UIWidget recordRoot;
    public UILabel recordLabel;
    public GameObject shareIOsImage;
    public GameObject shareAndroidImage;

    public UIWidget notRecordRoot;
    public UILabel scoreValueLabel;
    public UILabel netScoreValueLabel;

    MainMenuView mainMenuView;

    public void UpdateInfo(MainMenuView mainMenuView, ScoreCalculate scoreCalculate)
    {
        this.mainMenuView = mainMenuView;
        PlayerController.Instance.PlayerInfo.OnEloChanged -= OnEloChanged;
        PlayerController.Instance.PlayerInfo.OnEloChanged += OnEloChanged;

        // A null scoreCalculate takes the non-record branch.
        if (scoreCalculate != null && scoreCalculate.IsNewRecord)
        {
            recordRoot.gameObject.SetActive(true);
            notRecordRoot.gameObject.SetActive(false);

            recordLabel.text = scoreCalculate.Score.ToString();
        }
        else
        {
            notRecordRoot.gameObject.SetActive(true);
            recordRoot.gameObject.SetActive(false);

            scoreValueLabel.text = PlayerController.Instance.PlayerInfo.MaxScore.ToString();
            netScoreValueLabel.text = PlayerController.Instance.PlayerInfo.EloScore.ToString();
        }


        shareIOsImage.SetActive(false);
        shareAndroidImage.SetActive(true);
    }

    private void OnEloChanged(int oldElo, int newElo)
    {
        // The event's values are ignored; the label is read again from PlayerInfo.
        netScoreValueLabel.text = PlayerController.Instance.PlayerInfo.EloScore.ToString();
    }



    public void OnShareRecordButtonClick()
    {
        // The screenshot uses the skin recorded with the best score, looked up by its ID under
        // SkinModel.Path.
        var skinModel = CurrentGameState.Instance.GetModel<SkinModel>(SkinModel.Path + "." + PlayerController.Instance.PlayerInfo.MaxScoreSkinID);

        RecordScreenshotInfo.Create(mainMenuView.gameController);
        RecordScreenshotInfo.Instance.OnMakeScreenshot += RecordScreenshotInfo_OnMakeScreenshot;
        RecordScreenshotInfo.Instance.MakeScreenshot(skinModel, PlayerController.Instance.PlayerInfo.RecordScore);
    }

    private void RecordScreenshotInfo_OnMakeScreenshot()
    {
        // Unsubscribed first so each button press opens one window.
        RecordScreenshotInfo.Instance.OnMakeScreenshot -= RecordScreenshotInfo_OnMakeScreenshot;

        var wnd = InstancesManager.WindowsManager.CreateWindow(mainMenuView, new SharingStarter(RecordScreenshotInfo.Instance, "Record")).View;
        wnd.Show();
    }

    public void DeInit(bool fromDestroy)
    {
        PlayerController.Instance.PlayerInfo.OnEloChanged -= OnEloChanged;
        mainMenuView = null;
    }
}
