// Stand-in for the Android share plug-ins: shares are logged; the app goes to the background and back.
using UnityEngine;

namespace com.prinelia.imagetovideo
{
    public class ShareUtils
    {
        public static void initShareUtils()
        {
            Debug.Log("Share: init");
        }

        public static void shareToFacebook(object context, string path)
        {
            Share("facebook", path);
        }

        public static void shareToIns(object context, string path)
        {
            Share("instagram", path);
        }

        public static void shareMore(object context, string path)
        {
            Share("more", path);
        }

        static void Share(string to, string path)
        {
            Debug.Log("Share: " + to + " " + path);
            Engine.Pause(true);
            Engine.Pause(false);
        }
    }
}

namespace com.prinelia.share
{
    public class ShareUtils
    {
        public void shareToIns(string path)
        {
            Debug.Log("Share: instagram " + path);
        }

        public void shareToFacebook(string path)
        {
            Debug.Log("Share: facebook " + path);
        }
    }
}
