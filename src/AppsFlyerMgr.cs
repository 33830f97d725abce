/*
 * At startup, registers the app ID, initialises tracking with a key and callback object name, then
 * reports a launch.
 */
using UnityEngine;

public class AppsFlyerMgr : MonoBehaviour 
{

	// Use this for initialization
	void Start () 
	{
        AppsFlyer.setAppID("YOUR_APP_ID");

        AppsFlyer.init("YOUR_APPSFLYER_DEV_KEY", "AppsFlyerTrackerCallbacks");

        AppsFlyer.trackAppLaunch();
    }
}
