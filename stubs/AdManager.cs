// Stand-in for the ad service: keeps whether the banner shows, prints that an interstitial was
// asked for, and has no rewarded video ready unless a test's own call sets RewardedVideoReady.
// No ad is ever shown.
using UnityEngine;

public class AdManager : MonoBehaviour
{
    public static AdManager instance;

    public bool BannerShown { get; private set; }

    public bool RewardedVideoReady { get; set; }

    private void Awake()
    {
        instance = this;
    }

    public void HideBanner()
    {
        BannerShown = false;
    }

    public void DisplayBanner()
    {
        BannerShown = true;
    }

    public void ShowInterstitial()
    {
        Debug.Log("Ads: interstitial asked for");
    }

    public bool IsTimeToShowRewarded(bool rewardCash)
    {
        return RewardedVideoReady;
    }

    public void UpdateFreeCashButtonText()
    {
    }
}
