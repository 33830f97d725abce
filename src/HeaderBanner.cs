/*
 * Shows the banner item's thumbnail and lets the user watch a rewarded ad to unlock that item.
 * Start asks ResourceUtil for the thumbnail address and whether it is local, then loads it with
 * one of two coroutines. A click on the watch button blocks other clicks, disables the button and
 * marks that an ad is showing. When the app next resumes from pause with that mark set, the ad
 * result either unlocks the item and raises OnUnLockSucceed, or restores the button.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.Analytics;
using System.Collections.Generic;

public class HeaderBanner : MonoBehaviour
{
    public static HeaderBanner Instance;
    public RawImage thunbnail;
    private bool clickBannerVideo;

    public Button watchButton;

    private void Start()
    {
        bool isLocal = false;
        // isLocal is filled in through ref by this call and decides which loader runs.
        string thumbnailUrl = ResourceUtil.instance.GetThumbnailURL(ResourceUtil.instance._bannerItemInfo, ref isLocal);
        if (isLocal)
        {
            StartCoroutine(LoadLocalImg(thumbnailUrl));
        }
        else
        {
            StartCoroutine(LoadNetUrl(thumbnailUrl));
        }
    }

    public void OnClickWatchRewardVideo()
    {
        Analytics.CustomEvent("ClickRewardVideo", new Dictionary<string, object>
        {
            { "Tag", "ClickRewardVideo" }
        });
        if (GPAdsManager.IsRewardedAdsAvailable())
        {
            GobalController.instance.BanClick = true;
            watchButton.interactable = false;
            // This flag ties the next resume to this click, so an ordinary resume does not count
            // as an ad result.
            clickBannerVideo = true;
            GPAdsManager.ShowRewarded();
        }
        else
        {
            watchButton.interactable = true;
            HomeController.instance.ShowInternetWarmming();
        }
    }

    private IEnumerator LoadLocalImg(string imagePath)
    {
        WWW www = new WWW(imagePath);
        yield return www;
        if (string.IsNullOrEmpty(www.error))
        {
            thunbnail.texture = www.texture;
        }
        www.Dispose();
    }

    private IEnumerator LoadNetUrl(string imagePath)
    {
        WWW www = new WWW(imagePath);
        yield return www;
        if (string.IsNullOrEmpty(www.error))
        {
            thunbnail.texture = www.texture;
            www.Dispose();
        }
        else
        {
            www.Dispose();
            // On error it waits five seconds and starts a fresh copy of itself, with no limit on
            // attempts.
            yield return new WaitForSeconds(5);
            StartCoroutine(LoadNetUrl(imagePath));
        }
    }

    private void OnApplicationPause(bool pause)
    {
        if (!pause && clickBannerVideo)
        {
            clickBannerVideo = false;
            HandleWatchRewardVideoComplete();
        }
    }

    private void HandleWatchRewardVideoComplete()
    {
        // Unlock only if the ad was watched to the end and a featured item is left; otherwise
        // re-enable the button so the user can retry.
        if (GPAdsManager._isCompleteWatchAds && ResourceUtil.instance._bannerItemInfo != null)
        {
            PlayerPrefs.SetInt(ResourceUtil.instance._bannerItemInfo.RawName + "UnLocked", 0);
            GobalController.instance.selectedInfo = ResourceUtil.instance._bannerItemInfo;
            // Clearing the banner item means a later resume takes the else branch instead of
            // unlocking twice.
            ResourceUtil.instance._bannerItemInfo = null;
            GobalController.instance.BanClick = false;
            if (OnUnLockSucceed != null)
            {
                OnUnLockSucceed();
            }
        }
        else
        {
            GobalController.instance.BanClick = false;
            watchButton.interactable = true;
        }
    }

    public delegate void UnLockSucceed();

    /// <summary>
    /// Static, so handlers hear unlocks from any HeaderBanner instance.
    /// </summary>
    public static event UnLockSucceed OnUnLockSucceed;
}
