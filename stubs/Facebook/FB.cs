// Stand-in for the Facebook SDK for Unity (Facebook.Unity): Init marks the SDK initialized and calls
// back; nobody is ever logged in here.
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);

    public static class FB
    {
        static bool s_initialized;

        static FB() { Host.Resetting += () => s_initialized = false; }

        public static bool IsInitialized { get { return s_initialized; } }

        public static bool IsLoggedIn { get { return false; } }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            s_initialized = true;
            if (onInitComplete != null) onInitComplete();
        }

        public static void ActivateApp() { Debug.Log("FB.ActivateApp"); }
    }
}
