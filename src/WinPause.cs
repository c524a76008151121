/*
 * Pause menu that sets the game's pause flag in Awake. Close and resume clear the flag, pop the
 * menu stack and destroy the window. Replay and select resave currency analytics and reload the
 * "interface" scene; replay also hides the window and flags a restart first. Escape resumes only
 * while this window is on top of the menu stack.
 */
using UnityEngine;

using com.daltarix.madagascar.flurry;

public class WinPause : BaseWindow 
{
		
	public WinPause () 
	{
	}

	void Awake()
	{
		GameController.runtime.isPaused = true;
	}

	void btnCloseClick(BaseButton btn)
	{
		GameController.runtime.isPaused = false;
		GameObject.Destroy(this.gameObject);
		MenuController.runtime.openedWindows.Pop();
	}

	void btnReplayClick(BaseButton btn)
	{
			gameObject.SetActive(false);
			FlurryHandler.Instance.ResaveSoftAndHardCurrency();
			GlobalDataKeeper.fromRestart = true;
			GlobalDataKeeper.runtime.loadLevel("interface", true);
	}
	
	void btnResumeClick(BaseButton btn)
	{
		GameObject.Destroy(this.gameObject);
		MenuController.runtime.openedWindows.Pop();
		GameController.runtime.isPaused = false;
	}

	void btnSelectClick(BaseButton btn)
	{
		FlurryHandler.Instance.ResaveSoftAndHardCurrency();
		GlobalDataKeeper.runtime.loadLevel("interface", true);
	}

	void btnSettingsClick(BaseButton btn)
	{
		MenuController.runtime.OpenWindow(MenuController.Window.winSettings, true);
	}

	void Update()
	{
		if(Input.GetKeyDown(KeyCode.Escape) && MenuController.runtime.openedWindows.Peek() == this.transform)
		{
			btnResumeClick(null);
		}
		
	}
}
