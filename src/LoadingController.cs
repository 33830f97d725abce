/*
 * Shows the loading screen while the Home scene loads in the background, holding back its
 * activation until Skip releases it, either at once or after a one-second timer.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using PrineLia;
using System;
using UnityEngine.Analytics;
using System.Collections.Generic;

public class LoadingController : MonoBehaviour
{
    public static LoadingController instance;
    private AsyncOperation homeLoad;
    void Start()
    {
        if (instance == null)
            instance = this;

        RemoteConfig.LoadingConfig();
        AndroidStatusBar.statusBarState = AndroidStatusBar.States.TranslucentOverContent;
        homeLoad = SceneManager.LoadSceneAsync("Home");
        // With activation off, Home loads but is not switched to, so the config and file-list
        // calls below still run in this scene.
        homeLoad.allowSceneActivation = false;
        ResourceUtil.instance.LoadLocalFileList();
        Skip();
    }

    public void Skip()
    {
		Analytics.CustomEvent("Home Screen", new Dictionary<string, object>
		{
			{ "Tag", "Home Screen" }
		});
        // FirstStart 0 or a new calendar day opens Home at once.
        if (GobalController.instance.FirstStart == 0 || IsNextDay())//第一次启动游戏则自动加载完成
        {
            homeLoad.allowSceneActivation = true;
        } else //否则1秒后自动加载完成
        {
            TimerSchedule.Schedule(this, 1, () =>
            {
                homeLoad.allowSceneActivation = true;
            });
        }
    }
    //是否下一天
    bool IsNextDay()
    {
        // The default "0" never equals a date string, so with no saved date this returns true.
        // Nothing in this class writes the key, and the comparison uses the current culture's
        // short date format.
        string lastShowed = PlayerPrefs.GetString("lastShowedDate", "0");
        string current = System.DateTime.Today.ToShortDateString();
        if (lastShowed.Equals(current))
        {
            return false;
        }
        return true;
    }
}
