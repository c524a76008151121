/*
 * Decides when to show a full-screen interstitial ad. init sets up the ad SDK with credentials
 * chosen by the AmazonChecker result, starts caching and arms the first show. Each
 * incPointsForShowing call adds a point, and every third one arms another show. tryShow displays a
 * cached ad if a show is armed, and otherwise asks the listener to cache one.
 */
using UnityEngine;
using com.daltarix.madagascar.charboost;


namespace com.daltarix.madagascar.charboost
{
    public class CBHandler : Singleton<CBHandler>
    {
        /// <summary>
        /// Reaching this count arms a show and resets points to zero. Example: three calls starting
        /// from 0 reach 3, set _mustShow and return to 0.
        /// </summary>
        private const int _pointsForShowing = 3;
        private int _currentPoints;
        private bool _mustShow = false;
        
        private bool alredyInit = false;
        
        string AppIdGooglePlay = "YOUR_CHARTBOOST_GOOGLEPLAY_APP_ID";
        string AppSignatureGooglePlay = "YOUR_CHARTBOOST_GOOGLEPLAY_APP_SIGNATURE";

        string AppIdAmazon = "YOUR_CHARTBOOST_AMAZON_APP_ID";
        string AppSignatureAmazon = "YOUR_CHARTBOOST_AMAZON_APP_SIGNATURE";
        
        string AppIdIOS = "YOUR_CHARTBOOST_IOS_APP_ID";
        string AppSignatureIOS = "YOUR_CHARTBOOST_IOS_APP_SIGNATURE";
        
        /// <summary>
        /// Runs once; later calls return before touching the SDK.
        /// </summary>
        public void init()
        {
            if(alredyInit)
            {
                return;
            }
            
            _mustShow = true;
            _currentPoints = 0;

            AmazonChecker checker = AmazonChecker.getInstance();
            if(!checker.isAmazon())
            {       
                Chartboost.CBBinding.init(AppIdGooglePlay, AppSignatureGooglePlay);
            }
                
            else
            {
                Chartboost.CBBinding.init(AppIdAmazon, AppSignatureAmazon); 
            }
            
            CBEventListener.Instance.init();
            Chartboost.CBBinding.cacheInterstitial(null);

            alredyInit = true;
        }
        
        /// <summary>
        /// Showing disarms but leaves the points unchanged. With nothing cached, a cache request is
        /// made when a show is armed or when one more point will arm one, so an ad can be ready in
        /// time.
        /// </summary>
        public void tryShow()
        {
            if(_mustShow && Chartboost.CBBinding.hasCachedInterstitial(null))
            {
                Chartboost.CBBinding.showInterstitial(null);
                _mustShow = false;
            }
            else if(_mustShow || _currentPoints >= 2)
            {
                CBEventListener.Instance.requestToLoad(null);
            }
        }
        
        public void incPointsForShowing()
        {
            ++_currentPoints;
            if(_currentPoints >= _pointsForShowing)
            {
                 _mustShow = true;
                _currentPoints = 0;

            }
        }

    }
}
