/*
 * Wraps a native Android ad view behind static show and hide calls. Every call does nothing off
 * Android or once the "AdBuy" preference key exists, so paid ad removal silences all ad calls. The
 * static constructor fetches the native instance once and starts it hidden.
 */
using UnityEngine;

public class AdController : MonoBehaviour
{
	private static AndroidJavaObject _jo;

    static AdController()
    {
        if (Application.platform != RuntimePlatform.Android)
            return;

        if (!PlayerPrefs.HasKey("AdBuy"))
        {
            using (var jc = new AndroidJavaClass("com.daltarix.admodule.AdModulePlugin"))
            {
                _jo = jc.CallStatic<AndroidJavaObject>("instance");
            }
            Hide();
        }
    }

	public static void Show()
	{
        if (Application.platform != RuntimePlatform.Android)
            return;

		// _jo is null when AdBuy already existed at first use of the class, so Show stays inert
		// for the whole session.
		if (!PlayerPrefs.HasKey("AdBuy") && _jo != null)
        {
            _jo.Call("show");
        }
	}

	public static void Hide()
	{
        if (Application.platform != RuntimePlatform.Android)
            return;

		if (!PlayerPrefs.HasKey("AdBuy") && _jo != null)
		{
			_jo.Call("hide");
		}
	}
}
