/*
 * Opens UI windows under one parent from an array of prefabs indexed by the Window enum. A full
 * window first clears the parent; a popup stacks in front of the open windows. Every opened window
 * is pushed onto a stack. The static runtime field exposes the one instance.
 */
using UnityEngine;
using System.Collections;

public class MenuController : MonoBehaviour
{
	public Transform parent;
	public static MenuController runtime;
	public enum Window
	{
		winGame = 0,
		winPause,
		winSettings,
		winWin,
		winLevelSelect,
		winShop,
		winMap,
		WinGoals,
		WinVCBank,
		WinTutorial,
		WinOutOf,
		WinEmpty,
		WinExtraAmun,
		WinRateIt
	}
 
	public Transform[] WindowTransform;

	private Transform win_add;
	public Window prewWindow;
	
	public System.Collections.Generic.Stack<Transform> openedWindows;	
	
	/// <summary>
	/// Awake sets runtime and the stack, so other scripts can open windows from their own Start.
	/// </summary>
	void Awake ()
	{
		runtime = this;		
		openedWindows = new System.Collections.Generic.Stack<Transform>();
	}
	
	void Start ()
	{
		// The "interface" scene opens on the map; every other scene opens on the game window.
		if (Application.loadedLevelName == "interface")
		{
			OpenWindow(Window.winMap);
		}
		else
		{
			OpenWindow(Window.winGame);
		}
	}
	
	public void ClosePopUp(GameObject PopUp)
	{
		Destroy(PopUp);
	}
	
		
	public void OpenWindowDelayed(Window win, float delay, bool popUp = false)
	{
		StartCoroutine(openWindowDelayed(win, delay, popUp));
	}

	/// <summary>
	/// Stack.Peek throws if no window has been opened yet.
	/// </summary>
	public bool isPeek(BaseWindow window)
	{	
		if(window != null && window.transform == openedWindows.Peek())
		{
			return true;
		}

		return false;
	}

	IEnumerator openWindowDelayed(Window win, float delay, bool popUp = false)
	{
		// WaitForSeconds uses scaled time, so the delay stretches while timeScale is reduced.
		yield return new WaitForSeconds(delay);
		OpenWindow(win, popUp);
	}
				
	public void OpenWindow(Window win, bool popUp = false)
	{
		// The flag is set before Instantiate so the new window's Awake sees it; after a popup it
		// is set back to false.
		UIRootScale.isPopUp = popUp;
			
			if (popUp == false)
			{
				while (parent.childCount != 0)
				{
					// DestroyImmediate is needed because childCount drops only at once; a deferred
					// Destroy would leave the loop spinning.
					DestroyImmediate (parent.GetChild(0).gameObject);
				}
			}
			
			// WindowTransform must list prefabs in enum order, since the enum value is the index.
			win_add = Instantiate (WindowTransform[(int)win]) as Transform;
			win_add.name = win.ToString ();
			float newZ;
        
			var z = win_add.localPosition.z;
			if (popUp)
			{
				var backZ = z;
				
				// Finds the lowest z among children whose names contain "win", starting from the
				// prefab's own z. With the prefab at 0 and windows at 0 and -10, backZ is -10 and
				// the popup sits at -20.
				foreach (Transform t in parent)
				{
					if (t.localPosition.z < backZ && t.name.ToLower().Contains("win"))
					{
						backZ = t.localPosition.z;
					}
				}
				newZ = backZ - 10;
			}
			else
			{
				newZ = z;
			}
			win_add.parent = parent;
			win_add.localPosition = new Vector3 (0,0,newZ);
			win_add.localScale = new Vector3 (1f,1f,1f);
			
			openedWindows.Push(win_add);

			if (popUp)
			{
				UIRootScale.isPopUp = false;
			}
	}
}
