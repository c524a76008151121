// Stands in for the interstitial-ads SDK (namespace Chartboost: CBBinding, CBManager and its events):
// caching an ad makes one ready for its location, a show uses it up and raises didShowInterstitialEvent.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Chartboost
{
    public static class CBBinding
    {
        static string appId;
        static readonly HashSet<string> cached = new HashSet<string>();

        static string Where(string location) { return string.IsNullOrEmpty(location) ? "Default" : location; }

        public static void init(string appId, string appSignature)
        {
            CBBinding.appId = appId;
            cached.Clear();
            Debug.Log("Chartboost: init " + appId);
        }

        /// Loads an ad for the location (ready from the next frame); fails when init was not called.
        public static void cacheInterstitial(string location)
        {
            string where = Where(location);
            Player.Post(() =>
            {
                if (appId == null) CBManager.Raise(where, CBManager.CBImpressionError.Internal);
                else { cached.Add(where); Debug.Log("Chartboost: interstitial cached at " + where); }
            });
        }

        public static bool hasCachedInterstitial(string location) { return cached.Contains(Where(location)); }

        public static void showInterstitial(string location)
        {
            string where = Where(location);
            if (!cached.Remove(where)) { CBManager.Raise(where, CBManager.CBImpressionError.NoAdFound); return; }
            Debug.Log("Chartboost: interstitial shown at " + where);
            CBManager.Raise(where, null);
        }
    }

    /// The component the SDK's events come from.
    public class CBManager : MonoBehaviour
    {
        public enum CBImpressionError { Internal, NoAdFound }

        public static event Action<string, CBImpressionError> didFailToLoadInterstitialEvent;
        public static event Action<string> didShowInterstitialEvent;

        internal static void Raise(string location, CBImpressionError? error)
        {
            if (error != null)
            {
                Debug.Log("Chartboost: interstitial failed at " + location + ": " + error);
                if (didFailToLoadInterstitialEvent != null) didFailToLoadInterstitialEvent(location, error.Value);
            }
            else if (didShowInterstitialEvent != null) didShowInterstitialEvent(location);
        }
    }
}
