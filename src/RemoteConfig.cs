/*
 * Holds remote-setting key names and static config fields that other code can read. LoadingConfig
 * copies values from Unity's RemoteSettings into the fields. Until it runs, each field keeps its
 * initializer.
 */
using UnityEngine;


public class RemoteConfig 
{
    /// <summary>
    /// Android key names. LoadingConfig reads these rather than the iOS ones.
    /// </summary>
    public static string android_Interstitia_frenquently_in_share_key= "Android_Interstitia_frenquently_in_share";
    public static string android_InterstitialTimes_key = "Android_InterstitialTimes";
    public static string android_ShowBanner_key = "Android_ShowBanner";
    public static string android_IsShowComment_key = "Android_IsShowComment";
    public static string android_week_free_dialog_key = "Android_week_free_dialog";
    public static string android_share_callback_interstitial_key = "Android_share_callback_interstitial";
    public static string android_isskip_subscribe_key = "IsAndroidSkipSubscribe";







    public static string ios_Interstitia_frenquently_in_share_key = "Interstitia_frenquently_in_share";
    public static string ios_InterstitialTimes_key = "InterstitialTimes";
    public static string ios_ShowBanner_key = "ShowBanner";
    public static string ios_IsShowComment_key = "IsShowComment";
    public static string ios_week_free_dialog_key = "Week_free_dialog";
    public static string ios_share_callback_interstitial_key = "Share_callback_interstitial";
    public static string ios_store_id_key = "IOS_store_id";
    public static string forever_key = "Forever_free";

    public static string complete_progress_key = "Complete_progress";

    /// <summary>
    /// These initializers match the fallbacks passed in LoadingConfig, so the values stay 2, 2, 2
    /// and 5 when a key is absent.
    /// </summary>
    public static int _interstitia_frenquently_in_share_config = 2;
    public static int _interstitialTimes_config = 2;

    public static int _share_callback_interstitial_config = 2;

    /// <summary>
    /// These bools start false, but LoadingConfig's fallback is true. If the key is missing,
    /// banner, week-free and comment flags flip from false to true once LoadingConfig runs.
    /// </summary>
    public static bool _showBanner_config;
    public static bool _week_free_config;

    public static bool _IsShowComment_config;
    /// <summary>
    /// LoadingConfig does not assign this field or the skip-subscribe flag below, so they keep 0
    /// and false.
    /// </summary>
    public static int _ios_Store_ID_config;

    public static bool _isAndroidSkipSubscribe_config;


    public static bool _foreverFree_config;

    public static int _completeProgress_config = 5;
    

    public static void   LoadingConfig()
    {
        // Each Get call returns its second argument when the key has no fetched value.
        _interstitia_frenquently_in_share_config = RemoteSettings.GetInt(android_Interstitia_frenquently_in_share_key, 2);
        _interstitialTimes_config = RemoteSettings.GetInt(android_InterstitialTimes_key, 2);
        _share_callback_interstitial_config = RemoteSettings.GetInt(android_share_callback_interstitial_key, 2);
        _showBanner_config = RemoteSettings.GetBool(android_ShowBanner_key, true);
        _week_free_config = RemoteSettings.GetBool(android_week_free_dialog_key, true);
        _IsShowComment_config = RemoteSettings.GetBool(android_IsShowComment_key, true);
        // The forever-free and progress keys have no platform prefix, unlike the keys read above.
        _foreverFree_config = RemoteSettings.GetBool(forever_key, false);

        _completeProgress_config = RemoteSettings.GetInt(complete_progress_key, 5);

    }
}
