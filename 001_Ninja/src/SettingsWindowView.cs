/*
 * Settings popup with sound, music and auto-save toggles. Each handler flips one setting and then
 * calls UpdateButtonsState, which shows either the On or the Off label of each pair. While the
 * window is shown, the scene camera is off and the blur is hidden, and both are restored on close.
 * The restore-purchase button appears only on iPhone.
 */
using UnityEngine;

public class SettingsWindowView : ViewController, ICoverScreenWindow
{
    public UILabel soundOn;
    public UILabel soundOff;
    public UILabel musicOn;
    public UILabel musicOff;
    public UILabel autoSaveOn;
    public UILabel autoSaveOff;
    public GameObject restorePurchaseButton;
    public UIButton topListButton;

    OptionsData optionsData;
    public override void Init()
    {
        base.Init();
        if (BlurController.IsEnabled)
        {
            BlurController.HideBlur(true);
            OnWindowClosed += RestoreBlur;
        } 
        // Toggles write straight into the shared OptionsData instance.
        optionsData = OptionsData.Instance;
        UpdateButtonsState();

        // The top-list button is optional and stays disabled while achievements are still
        // connecting.
        if (topListButton != null)
            topListButton.isEnabled = !InstancesManager.AchievementsManager.IsConnecting;
    }

    void RestoreBlur(ViewController vc)
    {
        OnWindowClosed -= RestoreBlur;
        BlurController.ShowBlur(true);
    }

    public override void Show()
    {
        base.Show();
        // Must stay paired with CloseSingle, which turns the scene camera back on.
        InstancesManager.SceneLayersManager.SceneCamera.gameObject.SetActive(false);
    }

    protected override void CloseSingle()
    {
        base.CloseSingle();
        InstancesManager.SceneLayersManager.SceneCamera.gameObject.SetActive(true);
    }

    void UpdateButtonsState()
    {
        soundOn.gameObject.SetActive(optionsData.SoundEnabled);
        soundOff.gameObject.SetActive(!optionsData.SoundEnabled);
        musicOn.gameObject.SetActive(optionsData.MusicEnabled);
        musicOff.gameObject.SetActive(!optionsData.MusicEnabled);
        autoSaveOn.gameObject.SetActive(PlayerController.Instance.PlayerInfo.AutoSave);
        autoSaveOff.gameObject.SetActive(!PlayerController.Instance.PlayerInfo.AutoSave);

        restorePurchaseButton.SetActive(Application.platform == RuntimePlatform.IPhonePlayer);
    }

    public void OnSoundButtonPressed()
    {
        optionsData.SoundEnabled = !optionsData.SoundEnabled;
        if (!optionsData.SoundEnabled)
        {
            // Only switching sound off is reported; switching it on sends nothing.
            DevToDev.Analytics.CustomEvent("SoundDisabled");
        }

        UpdateButtonsState();
    }

    public void OnMusicButtonPressed()
    {
        optionsData.MusicEnabled = !optionsData.MusicEnabled;
        if (!optionsData.MusicEnabled)
        {
            DevToDev.Analytics.CustomEvent("MusicDisabled");
        }
        UpdateButtonsState();
    }

    public void OnSavePressed()
    {
        bool lastState = PlayerController.Instance.PlayerInfo.AutoSave;
        PlayerController.Instance.PlayerInfo.AutoSave = !PlayerController.Instance.PlayerInfo.AutoSave;
        // Connects only when auto-save goes from off to on and no connection exists yet. Turning
        // it off does not disconnect.
        if (PlayerController.Instance.PlayerInfo.AutoSave && !lastState && !InstancesManager.AchievementsManager.IsConnected)
            InstancesManager.AchievementsManager.Connect(false);
        UpdateButtonsState();
    }

    public void OnTopListButtonClick()
    {
        InstancesManager.AchievementsManager.ShowLeaderboardUI();
    }

    public void OnRestorePurchasePressed()
    {
        PlayerController.Instance.RestorePurchases();
    }
}
