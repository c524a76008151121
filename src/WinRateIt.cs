/*
 * Rating prompt that opens once the current level reaches a threshold stored in PlayerPrefs under
 * "RateItShower", which defaults to 8. Rating opens the app's store page and stores 0, and tryShow
 * treats 0 as never show again.
 */
using UnityEngine;

public class WinRateIt : BaseWindow
{
	public static WinRateIt runtime;

	public static void tryShow(int curLevel)
	{
		int rateItShower = PlayerPrefs.GetInt("RateItShower",8);

		if(rateItShower > 0 && rateItShower <= curLevel)
		{
			MenuController.runtime.OpenWindow (MenuController.Window.WinRateIt, true);
		}
	}

	void Awake()
	{
		runtime = this;
	}

	void btnRateItClick(BaseButton btn)
	{
		string appPrefix = "market://details?id=";
		AmazonChecker ac = AmazonChecker.getInstance();

		if(ac.isAmazon())
		{
			appPrefix = "amazon.com/gp/mas/dl/android/";
		}

		string raterUrl = appPrefix + GlobalConstants.BundleName;
		Application.OpenURL(raterUrl);

		PlayerPrefs.SetInt("RateItShower", 0);
		MenuController.runtime.openedWindows.Pop ();
		GameObject.Destroy (this.gameObject);
	}

	void btnCloseClick(BaseButton btn)
	{
		int curShower = PlayerPrefs.GetInt("RateItShower",8);
		// Closing moves the threshold 10 past the larger of the stored value and the previous
		// level. For example, a stored 8 on level 5 gives 10 + max(8, 4) = 18.
		PlayerPrefs.SetInt("RateItShower", 10 + Mathf.Max(curShower, GlobalDataKeeper.runtime.levelToPlay.num - 1));
		MenuController.runtime.openedWindows.Pop ();
		GameObject.Destroy (this.gameObject);
	}

	void Update()
	{
		if(Input.GetKeyDown(KeyCode.Escape) && MenuController.runtime.openedWindows.Peek() == transform)
		{
			btnCloseClick(null);
		}
	}
}
