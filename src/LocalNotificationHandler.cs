/*
 * Keeps one persistent object on iOS and Android that schedules local reminder notifications when
 * the app is paused or quits and clears them when it resumes. Awake keeps only the first instance,
 * destroys the object on other platforms, initialises the Android plugin and clears leftover
 * notifications. The static delay set through setSecondLastEnergyGain is later read by
 * turnOnNotification.
 */
using UnityEngine;

public class LocalNotificationHandler : MonoBehaviour
{
    private static LocalNotificationHandler	Instance;
	
	private static PushNotificationsAndroid	_instancePluginAndroid;
	/// <summary>
	/// Seconds until energy is full, used as the notification delay; -1 means no delay has been
	/// recorded.
	/// </summary>
	private static int _lastEnergyGain = -1;
	
    void Awake()
    {
        if (Instance != null && Instance != this) {
            Destroy(gameObject);
            return;
        }
        Instance =  GetComponent<LocalNotificationHandler>();
		_instancePluginAndroid = GetComponent<PushNotificationsAndroid>();

        // Instance can still be null here if GetComponent found nothing, so the object is dropped
        // in that case too.
        if((Application.platform != RuntimePlatform.IPhonePlayer && Application.platform != RuntimePlatform.Android) || Instance == null) {
            Destroy(gameObject);
            return;
        }
 
        DontDestroyOnLoad(gameObject);

		_instancePluginAndroid.init();

        // Removes notifications scheduled before the app was last paused or closed.
        Instance.turnOffNotification();
    }
	
	private void turnOnNotification ()
    {
		if(GlobalDataKeeper.runtime == null || !GlobalDataKeeper.runtime.isAlertOn) {
			return;
		}
		
		if(Application.platform != RuntimePlatform.IPhonePlayer && Application.platform != RuntimePlatform.Android) {
			return;
		}

		int secondInADay 	= 60 * 60 * 24;
		// Three days: 86400 * 3 = 259200 seconds.
		int secondDelay 	= secondInADay * 3;
	
		_instancePluginAndroid.scheduleLocalNotification("Come back and save babe lemurs!", secondDelay);
	
		// Schedules the energy-full reminder only when a delay was recorded and energy is not 5.
		if(_lastEnergyGain != -1 && GlobalDataKeeper.runtime != null && GlobalDataKeeper.runtime.energy != 5) {
			_instancePluginAndroid.scheduleLocalNotification("Your energy is full! Come back to save baby lemurs!", _lastEnergyGain);
		}
    }
	
	private void turnOffNotification()
    {
		if(Application.platform != RuntimePlatform.IPhonePlayer && Application.platform != RuntimePlatform.Android) {
			return;
		}

	    _instancePluginAndroid.clearLocalNotifications();
	}
	
	public static void	setSecondLastEnergyGain(int seconds) {
		_lastEnergyGain = seconds;
	}
	
	public void OnApplicationPause(bool pause)
	{
        if(Application.platform != RuntimePlatform.IPhonePlayer && Application.platform != RuntimePlatform.Android) {
            return;
        }

	    if(pause) {
	        turnOnNotification();
	    }
	    else {
	        turnOffNotification();
        }
	}

    void OnApplicationQuit()
    {
        if(Application.platform != RuntimePlatform.IPhonePlayer && Application.platform != RuntimePlatform.Android) {
            return;
        }

        turnOnNotification();
    }
}
