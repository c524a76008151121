/*
 * Connects to Tapjoy on Android and turns earned tap points into gems. Awake subscribes every
 * plugin event and OnDisable removes them again; most handlers are empty. init runs only once, and
 * only on Android: it adds the TapjoyPlugin component and requests the connection. After init,
 * showOfferWall opens offers, and regaining focus asks for the current points.
 */
using UnityEngine;
using com.daltarix.madagascar.flurry;

namespace com.daltarix.madagascar.tapjoy
{
public class TapjoyHandler : Singleton<TapjoyHandler>
{
	/// <summary>
	/// Set only at the end of init; the offer wall and the focus check do nothing until it is true.
	/// </summary>
	private bool alredyInit = false;
	
	void OnDisable()
	{
		TapjoyPlugin.connectCallSucceeded -= HandleTapjoyConnectSuccess;
		TapjoyPlugin.connectCallFailed -= HandleTapjoyConnectFailed;
				
		TapjoyPlugin.getTapPointsSucceeded -= HandleGetTapPointsSucceeded;
		TapjoyPlugin.getTapPointsFailed -= HandleGetTapPointsFailed;
		
		TapjoyPlugin.awardTapPointsSucceeded -= HandleAwardTapPointsSucceeded;
		TapjoyPlugin.awardTapPointsFailed -= HandleAwardTapPointsFailed;
		
		TapjoyPlugin.tapPointsEarned -= HandleTapPointsEarned;		
		
		TapjoyPlugin.videoAdStarted -= HandleVideoAdStarted;
		TapjoyPlugin.videoAdFailed -= HandleVideoAdFailed;
		TapjoyPlugin.videoAdCompleted -= HandleVideoAdCompleted;
		
		TapjoyPlugin.viewOpened -= HandleViewOpened;
		TapjoyPlugin.viewClosed -= HandleViewClosed;
		
		TapjoyPlugin.showOffersFailed -= HandleShowOffersFailed;
	}
	
	public void init()
	{
		if(alredyInit)
			return;
		if(Application.platform != RuntimePlatform.Android)
			return;
		
		if(Application.platform == RuntimePlatform.Android)
			AndroidJNI.AttachCurrentThread();
		
		gameObject.AddComponent<TapjoyPlugin>();
		
		if(Application.platform == RuntimePlatform.Android)
		{
			TapjoyPlugin.RequestTapjoyConnect("YOUR_TAPJOY_APP_ID", "YOUR_TAPJOY_SECRET_KEY");
		}
		else
		if(Application.platform == RuntimePlatform.IPhonePlayer)
		{
		}		
		
		alredyInit = true;
	}

	void Awake () 
	{
			
		TapjoyPlugin.connectCallSucceeded += HandleTapjoyConnectSuccess;
		TapjoyPlugin.connectCallFailed += HandleTapjoyConnectFailed;
				
		TapjoyPlugin.getTapPointsSucceeded += HandleGetTapPointsSucceeded;
		TapjoyPlugin.getTapPointsFailed += HandleGetTapPointsFailed;
		
		TapjoyPlugin.awardTapPointsSucceeded += HandleAwardTapPointsSucceeded;
		TapjoyPlugin.awardTapPointsFailed += HandleAwardTapPointsFailed;
		
		TapjoyPlugin.tapPointsEarned += HandleTapPointsEarned;		
		
		TapjoyPlugin.videoAdStarted += HandleVideoAdStarted;
		TapjoyPlugin.videoAdFailed += HandleVideoAdFailed;
		TapjoyPlugin.videoAdCompleted += HandleVideoAdCompleted;
		
		TapjoyPlugin.viewOpened += HandleViewOpened;
		TapjoyPlugin.viewClosed += HandleViewClosed;
		
		TapjoyPlugin.showOffersFailed += HandleShowOffersFailed;
	}

	public void HandleTapjoyConnectSuccess()
	{
	}
	
	public void HandleTapjoyConnectFailed()
	{
	}
	
	/// <summary>
	/// Reports the points to Flurry, adds them to the gem count, saves it right away, then shows
	/// the plugin's default earned-currency alert.
	/// </summary>
	public void HandleTapPointsEarned(int points)
	{
        FlurryHandler.Instance.Tapjoy(points);
		GlobalDataKeeper.runtime.gems += points;
		PlayerPrefs.SetInt("gems", GlobalDataKeeper.runtime.gems);
		PlayerPrefs.Save();
		TapjoyPlugin.ShowDefaultEarnedCurrencyAlert();
	}
	
	void HandleGetTapPointsSucceeded(int points)
	{
		// A successful get or award leads to a fresh query of the tap point balance.
		TapjoyPlugin.QueryTapPoints();
	}
	
	public void HandleGetTapPointsFailed()
	{
	}
	
	public void HandleAwardTapPointsSucceeded()
	{
		TapjoyPlugin.QueryTapPoints();
	}
	
	public void HandleAwardTapPointsFailed()
	{
	}
	
	public void HandleVideoAdStarted()
	{
	}
	
	public void HandleVideoAdFailed()
	{
	}
	
	public void HandleVideoAdCompleted()
	{
	}
	
	public void HandleViewOpened(TapjoyViewType viewType)
	{
	}
	
	public void HandleViewClosed(TapjoyViewType viewType)
	{
	}
	
	public void HandleShowOffersFailed()
	{
	}
	
	public void showOfferWall()
	{
		if(!alredyInit)
			return;
		TapjoyPlugin.ShowOffers();
	}
	
	/// <summary>
	/// Returning to the app is when offers done outside it may have earned points, so the balance
	/// is asked for then.
	/// </summary>
	void OnApplicationFocus(bool focus)
	{
		if(!alredyInit)
			return;
		if(focus)
			TapjoyPlugin.GetTapPoints();
	}
}
}
