// Stand-in for the ad service: banners and interstitials are logged; no rewarded ad unless a test makes one.
using UnityEngine;

public static class GPAdsManager
{
    public enum RewardType
    {
        NULL
    }

    public static bool MoveUp;
    public static bool isBannerLoaded = true;
    public static bool _isCompleteWatchAds;
    public static bool rewardedAvailable;
    public static bool rewardedWatchedToEnd;

    public static void MakeRewardedAdAvailable(bool watchedToEnd)
    {
        rewardedAvailable = true;
        rewardedWatchedToEnd = watchedToEnd;
    }

    public static void ShowBanner()
    {
        Debug.Log("Ads: banner shown");
    }

    public static void HideBanner()
    {
        Debug.Log("Ads: banner hidden");
    }

    public static void ShowInterstitial(string placement)
    {
        Debug.Log("Ads: interstitial " + placement);
    }

    public static bool IsRewardedAdsAvailable()
    {
        return rewardedAvailable;
    }

    public static void ShowRewarded()
    {
        if (!rewardedAvailable)
        {
            Debug.Log("Ads: no rewarded ad");
            return;
        }
        rewardedAvailable = false;
        _isCompleteWatchAds = rewardedWatchedToEnd;
        Debug.Log("Ads: rewarded ad watched to end " + rewardedWatchedToEnd);
        Engine.Pause(true);
        Engine.Pause(false);
    }
}
