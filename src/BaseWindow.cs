/*
 * Routes clicks from every BaseButton under this window to a method chosen by the button's name,
 * so subclasses handle a button by declaring that method.
 */
using UnityEngine;
using System.Reflection;
using System;

public class BaseWindow : MonoBehaviour
{
	
	/**********
	 * Standard unity functions
	 **********/
    protected virtual void Start ()
	{
		Init ();
	}

	
	/**********
	 * Common functions
	 **********/
	
	void Init ()
	{
		var bt_list = GetComponentsInChildren<BaseButton> ();
		foreach (var b in bt_list) {
			b.event_buttonClick += new BaseButton.ButtonEventHandler (onButtonClick);	
		}	
	}
	
	/**********
	 * Events
	 **********/
	
	public void onButtonClick (BaseButton btn) {
		System.Type Type = this.GetType ();
		MethodInfo MethodInfo = null;
		while (MethodInfo == null && Type != typeof(BaseWindow).BaseType) {
			const BindingFlags C_DEFAULT_BINDINGS = BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public;
			// Names need an underscore: play_btn looks up playClick, searched from the runtime
			// type upward through BaseWindow, public or not, and called with the button.
			string curMethodName = btn.name.Substring (0, btn.name.IndexOf("_")) + "Click";
			MethodInfo = Type.GetMethod (curMethodName, C_DEFAULT_BINDINGS);
			Type = Type.BaseType;
		}
		
		if (MethodInfo != null) {
			MethodInfo.Invoke (this, new object[] { btn });
		}
	}
}
