// Stand-in for the Android player and system classes the game reaches through AndroidJavaObject.
using UnityEngine;

namespace com.unity3d.player
{
    public class UnityPlayer
    {
        public static android.app.Activity currentActivity = new android.app.Activity();

        public static void UnitySendMessage(string obj, string method, string arg)
        {
            GameObject go = GameObject.Find(obj);
            if (go == null)
            {
                Debug.Log("UnitySendMessage: no object " + obj);
                return;
            }
            go.SendMessage(method, arg);
        }
    }
}

namespace android.app
{
    public class Activity
    {
        public android.content.Context context = new android.content.Context();

        public android.content.Context getApplicationContext()
        {
            return context;
        }
    }
}

namespace android.content
{
    public class Context
    {
        public object getSystemService(string name)
        {
            // Any name but "clipboard" gives null in this stub, while Android returns the system
            // service of that name.
            return name == "clipboard" ? new ClipboardManager() : null;
        }
    }

    public class ClipboardManager
    {
        public static string text;

        public void setText(object value)
        {
            text = value.ToString();
            Debug.Log("Clipboard: " + text);
        }
    }
}

namespace java.lang
{
    public class String
    {
        public string value;

        public String(string value)
        {
            this.value = value;
        }

        public override string ToString()
        {
            return value;
        }
    }
}

namespace android.widget
{
    public class Toast
    {
        public string text;

        public static Toast makeText(object context, string text, int duration)
        {
            Toast toast = new Toast();
            toast.text = text;
            return toast;
        }

        /// <summary>
        /// Only logs the text; Android's Toast.show puts it on screen.
        /// </summary>
        public void show()
        {
            Debug.Log("Toast: " + text);
        }
    }
}
