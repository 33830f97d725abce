/*
 * Shows text as a short Android toast: the current activity's application context goes to
 * Toast.makeText, where duration 0 means short, and the toast is shown.
 */
using UnityEngine;

public class Toast
{
    public static void showToast(string text)
    {
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject context = activity.Call<AndroidJavaObject>("getApplicationContext");
        AndroidJavaClass toast = new AndroidJavaClass("android.widget.Toast");
        toast.CallStatic<AndroidJavaObject>("makeText", context, text, 0).Call("show");
    }
}
