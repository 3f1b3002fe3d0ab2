/*
 * A lazily created singleton that decides when to show the rate-the-game window. It loads the
 * persisted RateMeData, or creates and registers it, and reads its thresholds from the
 * "Settings.RateMe" model. Deaths, gifts and skin unlocks raise counters, and periodic bonus
 * rewards count as gifts. CheckRateMe opens the window once any counter reaches its threshold
 * scaled by the data's multiplier. After the player rates, is marked Never, or has rejected enough
 * times, counting and checking both stop.
 */
using UnityEngine;

public class RateMeController
{
    public static RateMeController Instance
    {
        get
        {
            // The constructor runs only on first access, so the bonus subscription below is made
            // once.
            if (instance == null)
            {
                instance = new RateMeController();
            }
            return instance;
        }
    }

    private bool notNeedRate
    {
        get
        {
            // Example: with MaxRejects 3, the third Reject makes this true, and every counter
            // method and CheckRateMe return early from then on.
            return data.Rate || data.Never || data.Rejects >= settings.MaxRejects;
        }
    }

    protected RateMeController()
    {
        data = CurrentGameState.Instance.GenericDataStorage.GetData<RateMeData>(RateMeData.DataTypeName);
        // With no stored record, a fresh one is registered under DataTypeName so later lookups
        // find it.
        if (data == null)
        {
            data = new RateMeData();
            CurrentGameState.Instance.GenericDataStorage.AddData(RateMeData.DataTypeName, data);
        }

        settings = CurrentGameState.Instance.GetModel<RateMeSettingsModel>("Settings.RateMe");

        PeriodicBonusController.Instance.OnGetReward += PeriodicBonusController_OnGetReward;
    }

    private void PeriodicBonusController_OnGetReward()
    {
        Gift();
    }

    public void Death()
    {
        if (notNeedRate) return;

        data.DeathsCount++;
    }

    public void Gift()
    {
        if (notNeedRate) return;

        data.GiftsCount++;
    }

    public void OpenSkin()
    {
        if (notNeedRate) return;

        data.SkinOpened++;
    }

    public void CheckRateMe()
    {
        if (notNeedRate) return;

        // Any single counter is enough. Example: settings.DeathsCount 5 with one reject gives a
        // multiplier of 2, so 10 deaths are needed.
        if (data.GiftsCount >= settings.GiftsCount * data.Multiplier || data.SkinOpened >= settings.SkinOpened * data.Multiplier || data.DeathsCount >= settings.DeathsCount * data.Multiplier)
        {
            // Counters are zeroed before the window opens, so the next prompt needs a fresh run of
            // events.
            data.Init();
            InstancesManager.WindowsManager.CreateWindow(new RateMeStarter()).View.Show();
        }
    }

    public void Rate()
    {
        Application.OpenURL(settings.GooglePlayReviewLink);
        // Setting Rate makes notNeedRate true, which stops all further counting.
        data.Rate = true;
    }

    public void Reject()
    {
        // Each reject doubles the next thresholds through Multiplier and moves closer to
        // MaxRejects.
        data.Rejects++;
    }

    protected static RateMeController instance = null;

    protected RateMeData data;
    protected RateMeSettingsModel settings;
}
