// Stands in for the local-notifications plugin's Android component (PushNotificationsAndroid): the
// notifications it would schedule are kept and written to the log.
using System.Collections.Generic;
using UnityEngine;

public class PushNotificationsAndroid : MonoBehaviour
{
    readonly List<string> scheduled = new List<string>();

    public void init() { Debug.Log("Notifications: init"); }

    public void scheduleLocalNotification(string message, int delaySeconds)
    {
        scheduled.Add(message);
        Debug.Log("Notifications: \"" + message + "\" in " + delaySeconds + " s");
    }

    public void clearLocalNotifications()
    {
        Debug.Log("Notifications: cleared " + scheduled.Count);
        scheduled.Clear();
    }
}
