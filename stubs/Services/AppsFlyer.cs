// Stand-in for the install-tracking SDK: calls are logged and kept.
using UnityEngine;

public static class AppsFlyer
{
    public static string appID;
    public static int launches;

    public static void setAppID(string id)
    {
        appID = id;
        Debug.Log("AppsFlyer: app id " + id);
    }

    /// <summary>
    /// The key is ignored here, unlike the real SDK, which starts tracking with it.
    /// </summary>
    public static void init(string key, string callbackObjectName)
    {
        Debug.Log("AppsFlyer: init " + callbackObjectName);
    }

    public static void trackAppLaunch()
    {
        launches++;
        Debug.Log("AppsFlyer: app launch");
    }
}
