// Stands in for the analytics SDK's Android binding (FlurryAndroid): sessions and events are written
// to the log, so they can be read back.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class FlurryAndroid
{
    static string session;

    public static void onStartSession(string apiKey, bool enableTestAds = false, bool enableLogs = false)
    {
        session = apiKey;
        Debug.Log("Flurry: session started (" + apiKey + ")");
    }

    public static void onEndSession()
    {
        Debug.Log("Flurry: session ended (" + session + ")");
        session = null;
    }

    public static void setContinueSessionMillis(long milliseconds)
    {
        Debug.Log("Flurry: sessions continue for " + milliseconds + " ms");
    }

    public static void logEvent(string eventName, Dictionary<string, string> parameters)
    {
        string args = parameters == null ? "" : string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value));
        Debug.Log("Flurry: event " + eventName + " {" + args + "}");
    }
}
