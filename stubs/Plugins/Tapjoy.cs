// Stands in for the offer-wall SDK (TapjoyPlugin, TapjoyViewType): a connection and an offer wall that is
// written to the log. No offer can be completed here, so the points balance stays 0 (nothing is earned).
using System;
using UnityEngine;

public enum TapjoyViewType { OFFER_WALL }

public class TapjoyPlugin : MonoBehaviour
{
    static bool connected;

    public static event Action connectCallSucceeded, connectCallFailed;
    public static event Action<int> getTapPointsSucceeded, tapPointsEarned;
    public static event Action getTapPointsFailed, awardTapPointsSucceeded, awardTapPointsFailed;
    public static event Action videoAdStarted, videoAdFailed, videoAdCompleted, showOffersFailed;
    public static event Action<TapjoyViewType> viewOpened, viewClosed;

    static void Raise(Action a) { if (a != null) Player.Post(a); }

    public static void RequestTapjoyConnect(string appId, string secretKey)
    {
        connected = !string.IsNullOrEmpty(appId);
        Debug.Log("Tapjoy: connect " + appId + (connected ? "" : " failed"));
        Raise(connected ? connectCallSucceeded : connectCallFailed);
    }

    /// The balance the offers have earned: none here.
    public static int QueryTapPoints() { return 0; }

    public static void GetTapPoints()
    {
        if (!connected) { Raise(getTapPointsFailed); return; }
        int points = QueryTapPoints();
        if (getTapPointsSucceeded != null) Player.Post(() => getTapPointsSucceeded(points));
    }

    public static void ShowOffers()
    {
        if (!connected) { Debug.Log("Tapjoy: offer wall not shown (not connected)"); Raise(showOffersFailed); return; }
        Debug.Log("Tapjoy: offer wall shown (balance " + QueryTapPoints() + ")");
        if (viewOpened != null) Player.Post(() => viewOpened(TapjoyViewType.OFFER_WALL));
        if (viewClosed != null) Player.Post(() => viewClosed(TapjoyViewType.OFFER_WALL));
    }

    public static void ShowDefaultEarnedCurrencyAlert()
    {
        Debug.Log("Tapjoy: you have earned points (balance " + QueryTapPoints() + ")");
    }
}
