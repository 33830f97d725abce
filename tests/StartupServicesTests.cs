/*
 * Tests for start-up services and helpers: the loading spinner, the share calls, GPGameHelper's
 * device checks, folders and image loading, launch tracking with Facebook activation, and
 * RemoteConfig's defaults and remote overrides.
 */
using System;
using System.IO;
using Facebook.Unity;
using PrineLia;
using UnityEngine;
using Xunit;

public class StartupServicesTests : GameTest
{
    [Fact]
    public void Loading_SpinnerAndCameraTurn()
    {
        // A later start dated today keeps the loading screen up long enough to watch the spinner
        // and its camera.
        PlayerPrefs.SetInt("FristStart", 10);
        PlayerPrefs.SetString("lastShowedDate", DateTime.Today.ToShortDateString());
        Host.Start(ServerUrl);
        Transform spinner = GameObject.Find("Spinner").transform;
        Transform cam = GameObject.Find("LoadingCamera").transform;
        float z = spinner.eulerAngles.z;
        Quaternion view = cam.rotation;
        Do("wait 0.2");
        // Over the 0.2-second wait the spinner turns 324 degrees, compared modulo 360, and the
        // loading camera turns as well.
        Assert.Equal((z + 324) % 360, spinner.eulerAngles.z, 1);
        Assert.NotEqual(view, cam.rotation);
    }

    [Fact]
    public void AndroidShare_SharesAndShowsAToast()
    {
        AndroidShare.ShareToIns();
        AndroidShare.ShareToFacebook();
        // Each share logs its share call and then a toast, in call order.
        Assert.Equal(new[] { "Share: instagram ", "Toast: 进入ins分享", "Share: facebook ", "Toast: 进入facebook分享" }, Engine.Log);
    }

    [Fact]
    public void GameHelper_TellsDevicesMakesFoldersAndLoadsImages()
    {
        Assert.True(GPGameHelper.IsPhone());
        Screen.width = 2048;
        Screen.height = 2732;
        Screen.dpi = 264;
        // A 2048 by 2732 screen at 264 dpi is not a phone. A device model of iPhone makes it one,
        // and iPad makes a 1080 by 1920 screen not one, so the model name decides over screen size
        // in both directions.
        Assert.False(GPGameHelper.IsPhone());
        SystemInfo.deviceModel = "iPhone";
        Assert.True(GPGameHelper.IsPhone());
        Screen.width = 1080;
        Screen.height = 1920;
        SystemInfo.deviceModel = "iPad";
        Assert.False(GPGameHelper.IsPhone());
        Assert.False(GPGameHelper.IsIphoneX());
        Screen.width = 1125;
        Screen.height = 2436;
        // IsIphoneX is false at 1080 by 1920 and true at 1125 by 2436.
        Assert.True(GPGameHelper.IsIphoneX());
        Assert.True(Directory.Exists(GPGameHelper.GetFolderInTemp("t")) && Directory.Exists(Cache("t")));
        Assert.True(Directory.Exists(GPGameHelper.GetFolderInPersist("p")) && Directory.Exists(Data("p")));
        File.WriteAllBytes(Data("p/a.png"), new Texture2D(3, 5).EncodeToPNG());
        Assert.Equal(5, GPGameHelper.LoadImgFromFile(Data("p/a.png")).height);
        // LoadImgFromFile returns the decoded texture, 5 high here, and null for a missing file.
        Assert.Null(GPGameHelper.LoadImgFromFile(Data("p/none.png")));
        Assert.False(GPGameHelper.IsSupportAdvancedEffect());
    }

    [Fact]
    public void Start_TracksLaunchAndActivatesFacebookOnce()
    {
        int launches = AppsFlyer.launches, activations = FB.activations;
        StartGame();
        Assert.Equal("YOUR_APP_ID", AppsFlyer.appID);
        // Launches and activations are checked as increases over the counts read before the start.
        Assert.Equal(launches + 1, AppsFlyer.launches);
        Assert.True(FB.IsInitialized);
        Assert.Equal(activations + 1, FB.activations);
        Assert.Single(Engine.Log, "FB: init");
    }

    [Fact]
    public void Start_WithFacebookUpOnlyActivates()
    {
        FB.IsInitialized = true;
        int activations = FB.activations;
        StartGame();
        Assert.False(Logged("FB: init"));
        Assert.Equal(activations + 1, FB.activations);
    }

    [Fact]
    public void RemoteConfig_UsesDefaultsUnlessRemoteValuesAreSet()
    {
        RemoteConfig._interstitialTimes_config = 9;
        StartGame();
        Assert.True(RemoteConfig._showBanner_config && RemoteConfig._week_free_config && RemoteConfig._IsShowComment_config);
        Assert.False(RemoteConfig._foreverFree_config);
        // The start overwrites the preset 9 with the default 2. LoadingConfig then takes each
        // value put into RemoteSettings over its default.
        Assert.Equal(2, RemoteConfig._interstitialTimes_config);
        Assert.Equal(2, RemoteConfig._share_callback_interstitial_config);
        Assert.Equal(5, RemoteConfig._completeProgress_config);
        RemoteSettings.values["Android_ShowBanner"] = false;
        RemoteSettings.values["Android_IsShowComment"] = false;
        RemoteSettings.values["Android_InterstitialTimes"] = 4;
        RemoteSettings.values["Android_share_callback_interstitial"] = 3;
        RemoteSettings.values["Complete_progress"] = 50;
        RemoteSettings.values["Forever_free"] = true;
        RemoteConfig.LoadingConfig();
        Assert.False(RemoteConfig._showBanner_config || RemoteConfig._IsShowComment_config);
        Assert.True(RemoteConfig._foreverFree_config);
        Assert.Equal(4, RemoteConfig._interstitialTimes_config);
        Assert.Equal(3, RemoteConfig._share_callback_interstitial_config);
        Assert.Equal(50, RemoteConfig._completeProgress_config);
    }
}
