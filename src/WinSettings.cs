/*
 * Settings window where the sound and alert buttons flip flags on GlobalDataKeeper and swap
 * sprites by replacing "on" and "off" in the sprite names. The sign-in button only calls login or
 * logout, and Update keeps its sprite matched to the sign-in flag every frame. Start applies the
 * off look only to settings that are disabled, so the sprite names set in the scene stand for the
 * on state.
 */
using UnityEngine;

public class WinSettings : BaseWindow
{
	private bool alertsOff;
	public BaseButton btnSound;
	public BaseButton btnAlert;
	public BaseButton btnFb;
	
	protected override void Start ()
	{
		base.Start ();

		if(GlobalDataKeeper.runtime.isSoundOn == false) { switchBtnSprite(btnSound,false); }
		if(GlobalDataKeeper.runtime.isAlertOn == false) { switchBtnSprite(btnAlert,false); }
		
		if (GlobalDataKeeper.runtime.isSignedIn)
		{ // Local Data say that isSignedIn is True
			btnFb.pressedSpriteName = "settings_facebook-out";
			btnFb.disabledSpriteName = "settings_facebook-out";
			btnFb.enabledSpriteName = "settings_facebook-out";
		}
		else
		{ // No Facebook
			btnFb.pressedSpriteName = "settings_facebook";
			btnFb.disabledSpriteName = "settings_facebook";
			btnFb.enabledSpriteName = "settings_facebook";
		}
		btnFb.ApplySprite ();
	}
	
	void btnAlertClick(BaseButton btn)
	{
		GlobalDataKeeper.runtime.isAlertOn = !GlobalDataKeeper.runtime.isAlertOn;
		
		switchBtnSprite(btnAlert, GlobalDataKeeper.runtime.isAlertOn);
		btn.ApplySprite ();
	}

	void btnSoundClick(BaseButton btn)
	{
		GlobalDataKeeper.runtime.isSoundOn = !GlobalDataKeeper.runtime.isSoundOn;
		// Music follows the sound toggle, so one button controls both.
		GlobalDataKeeper.runtime.isMusicOn = GlobalDataKeeper.runtime.isSoundOn;

		switchBtnSprite(btnSound, GlobalDataKeeper.runtime.isSoundOn);
		btn.ApplySprite ();
	}
	
	void switchBtnSprite(BaseButton btn, bool isOn)
	{
		if(isOn)
		{ 
			btn.disabledSpriteName = btn.enabledSpriteName;
			// The disabled sprite keeps the previous enabled name. For example, enabled "snd_off"
			// switched on gives "snd_on" for pressed and enabled and "snd_off" for disabled.
			string curName = btn.enabledSpriteName.Replace("off", "on");
			btn.pressedSpriteName = curName;
			btn.enabledSpriteName = curName;
		}
		else
		{
			btn.disabledSpriteName = btn.enabledSpriteName;
			string curName = btn.enabledSpriteName.Replace("on", "off");
			btn.pressedSpriteName = curName;
			btn.enabledSpriteName = curName;
		}
		
		btn.ApplySprite();
	}

	void btnBackClick(BaseButton btn)
	{
		MenuController.runtime.openedWindows.Pop();
		GameObject.Destroy(this.gameObject);
	}

	void btnCloseClick(BaseButton btn)
	{
		MenuController.runtime.openedWindows.Pop();
		GameObject.Destroy(this.gameObject);
	}
	
	void btnFbClick(BaseButton btn)
	{
		if (!GlobalDataKeeper.runtime.isSignedIn)
		{
			FacebookHandler.Instance.tryLogin();
		}
		else
		{
			FacebookHandler.Instance.tryLogout();
		}
	}

	void btnHelpClick(BaseButton btn)
	{
		Debug.Log("btnHelpClick");
		MenuController.runtime.OpenWindow(MenuController.Window.WinEmpty, true);
	}

	void Update()
	{
		// The pressed sprite name records which state is currently shown, so a sign-in change made
		// elsewhere is picked up on the next frame.
		if(GlobalDataKeeper.runtime.isSignedIn && btnFb.pressedSpriteName == "settings_facebook")
		{
			btnFb.pressedSpriteName = "settings_facebook-out";
			btnFb.disabledSpriteName = "settings_facebook-out";
			btnFb.enabledSpriteName = "settings_facebook-out";
			btnFb.ApplySprite ();
		}
		if(GlobalDataKeeper.runtime.isSignedIn == false && btnFb.pressedSpriteName == "settings_facebook-out")
		{
			btnFb.pressedSpriteName = "settings_facebook";
			btnFb.disabledSpriteName = "settings_facebook";
			btnFb.enabledSpriteName = "settings_facebook";
			btnFb.ApplySprite ();
		}

		// Escape goes back only while this window is on top of the menu stack.
		if(Input.GetKeyDown(KeyCode.Escape) && MenuController.runtime.openedWindows.Peek() == transform)
		{
			btnBackClick(null);
		}
	}
}
