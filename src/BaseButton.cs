using UnityEngine;

/*
 * The interface button of every window: shows its enabled, pressed or disabled sprite and, while
 * enabled, raises event_buttonClick on a click (BaseWindow turns it into a <prefix>Click call).
 */
public class BaseButton : MonoBehaviour
{
	public delegate void ButtonEventHandler(BaseButton btn);
	public event ButtonEventHandler event_buttonClick;

	public UISprite sprite;
	public UILabel label;

	public string enabledSpriteName;
	public string pressedSpriteName;
	public string disabledSpriteName;

	void Awake()
	{
		if (sprite == null)
			sprite = GetComponentInChildren<UISprite>();
		if (label == null)
			label = GetComponentInChildren<UILabel>();
		if (sprite != null && string.IsNullOrEmpty(enabledSpriteName))
			enabledSpriteName = sprite.spriteName;
	}

	public void ApplySprite()
	{
		if (enabled || string.IsNullOrEmpty(disabledSpriteName))
			showSprite(enabledSpriteName);
		else
			showSprite(disabledSpriteName);
	}

	public void setSprite(string name)
	{
		enabledSpriteName = name;
		showSprite(name);
	}

	void showSprite(string name)
	{
		if (sprite != null && !string.IsNullOrEmpty(name))
			sprite.spriteName = name;
	}

	void OnPress(bool isPressed)
	{
		if (!enabled)
			return;
		if (isPressed && !string.IsNullOrEmpty(pressedSpriteName))
			showSprite(pressedSpriteName);
		else
			showSprite(enabledSpriteName);
	}

	void OnClick()
	{
		if (enabled && event_buttonClick != null)
			event_buttonClick(this);
	}
}
