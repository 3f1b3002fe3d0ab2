// Stand-in for the maker's ad wrapper: a video ad is always ready and is reported watched to the end on a later frame.
using System;

public class AdsManager
{
    public static event Action<bool> OnInterstitialAdEnded;

    bool showing;

    public bool IsVideoAdsAvailable { get { return !showing; } }

    public void ShowAvailableVideoAd()
    {
        ShowAvailableVideoAd(true, string.Empty);
    }

    public void ShowAvailableVideoAd(bool rewarded, string placement)
    {
        if (showing)
            return;
        showing = true;
        ServiceCallbacks.Later(() =>
        {
            showing = false;
            if (OnInterstitialAdEnded != null)
                OnInterstitialAdEnded(true);
        });
    }
}
