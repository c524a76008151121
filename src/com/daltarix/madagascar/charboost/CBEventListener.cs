/*
 * Tracks when a new interstitial needs caching. A failed load or a shown ad sets a flag, and
 * requestToLoad then asks the ad SDK to cache one and clears the flag. init must run once to
 * attach the SDK's event manager to this object and subscribe the handlers.
 */
using UnityEngine;
using com.daltarix.madagascar.charboost;

namespace com.daltarix.madagascar.charboost
{
    public class CBEventListener : Singleton<CBEventListener>
    {
        private string lastLocation = null;
        private bool _needsToCaching = false;
        
        public void init()
        {
            gameObject.AddComponent<Chartboost.CBManager>();

            Chartboost.CBManager.didFailToLoadInterstitialEvent += didFailToLoadInterstitialEvent;
            Chartboost.CBManager.didShowInterstitialEvent += didShowInterstitialEvent;
        }
        
        void didFailToLoadInterstitialEvent(string location, Chartboost.CBManager.CBImpressionError error)
        {
            _needsToCaching = true;
        }

        void didCacheInterstitialEvent(string location)
        {
        }

        void didShowInterstitialEvent(string location)
        {
            _needsToCaching = true;
        }

        /// <summary>
        /// While the flag is clear this does nothing, so repeated calls cause at most one cache
        /// request per failure or show. A null location is sent as an empty string.
        /// </summary>
        public void requestToLoad(string location)
        {
            if(_needsToCaching)
            {
                if(location == null)
                    location = string.Empty;   
                Chartboost.CBBinding.cacheInterstitial(location);     
                _needsToCaching = false;
            }
        }
    }
}
