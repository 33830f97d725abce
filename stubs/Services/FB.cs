// Stand-in for the Facebook SDK: init and app activation are logged.
using System;
using UnityEngine;

namespace Facebook.Unity
{
    public static class FB
    {
        public static bool IsInitialized;
        public static int activations;

        public static void Init(Action onInitComplete, Action<bool> onHideUnity)
        {
            Debug.Log("FB: init");
            IsInitialized = true;
            onInitComplete();
        }

        public static void ActivateApp()
        {
            activations++;
            Debug.Log("FB: app activated");
        }
    }
}
