// Stand-in for the Chartboost plug-in (CBBinding calls, CBManager events): a blank interstitial.
// Caching always succeeds; a shown ad raises didShow, stays up for CBManager.ShowSeconds of real
// time (or until the back key) and is then dismissed.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Chartboost
{
    public static class CBBinding
    {
        /// <summary>
        /// appSignature is ignored and no session is started with Chartboost. The real plug-in
        /// signs in with the id and signature, while this stub only logs the id and creates the
        /// CBManager object.
        /// </summary>
        public static void init(string appId, string appSignature)
        {
            Debug.Log("Chartboost: init " + appId);
            CBManager.Ensure();
        }

        public static void cacheInterstitial(string location) { CBManager.Cache(location); }
        public static bool hasCachedInterstitial(string location) { return CBManager.Cached.Contains(location); }
        public static void showInterstitial(string location) { CBManager.Show(location); }

        /// <summary>The back key: closes a showing interstitial and returns true, else false.</summary>
        public static bool onBackPressed()
        {
            if (CBManager.Showing == null) return false;
            CBManager.Close();
            return true;
        }

        public static void pause(bool paused) { Debug.Log("Chartboost: pause " + paused); }
    }

    public class CBManager : MonoBehaviour
    {
        public enum CBImpressionError { Internal, InternetUnavailable, TooManyConnections, WrongOrientation,
            FirstSessionInterstitialsDisabled, NetworkFailure, NoAdFound, SessionNotStarted }

        public static event Action<string> didCacheInterstitialEvent;
        public static event Action<string> didShowInterstitialEvent;
        public static event Action<string> didDismissInterstitialEvent;
        public static event Action<string> didClickInterstitialEvent;
        public static event Action<string, CBImpressionError> didFailToLoadInterstitialEvent;

        /// <summary>Run setting: how long (real seconds) a blank interstitial stays up.</summary>
        public static float ShowSeconds = 1f;

        internal static readonly HashSet<string> Cached = new HashSet<string>();
        internal static string Showing;
        static float _shownAt;
        static CBManager _instance;

        internal static void Ensure()
        {
            if (_instance != null) return;
            Showing = null;
            GameObject go = new GameObject("CBManager");
            DontDestroyOnLoad(go);
            _instance = go.AddComponent<CBManager>();
        }

        internal static void Cache(string location)
        {
            Debug.Log("Chartboost: cached interstitial " + location);
            Cached.Add(location);
            if (didCacheInterstitialEvent != null) didCacheInterstitialEvent(location);
        }

        internal static void Show(string location)
        {
            if (!Cached.Remove(location) || Showing != null)
            {
                Debug.Log("Chartboost: no interstitial to show at " + location);
                if (didFailToLoadInterstitialEvent != null) didFailToLoadInterstitialEvent(location, CBImpressionError.NoAdFound);
                return;
            }
            Ensure();
            Showing = location;
            _shownAt = Time.realtimeSinceStartup;
            Debug.Log("Chartboost: showing blank interstitial " + location);
            if (didShowInterstitialEvent != null) didShowInterstitialEvent(location);
        }

        internal static void Close()
        {
            string location = Showing;
            Showing = null;
            Debug.Log("Chartboost: dismissed interstitial " + location);
            if (didDismissInterstitialEvent != null) didDismissInterstitialEvent(location);
        }

        void Update()
        {
            if (Showing != null && Time.realtimeSinceStartup - _shownAt >= ShowSeconds) Close();
        }
    }
}
