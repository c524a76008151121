namespace AnimationOrTween {
/// <summary>
/// Direction that the tween should play, used on state switching
/// to attempt to play the tween forward, in reverse, or based on
/// which direction the state is moving.
/// </summary>

public enum Direction
{
	Reverse = -1,
	Toggle = 0,
	Forward = 1,
}

/// <summary>
/// Condition that must be met for the tween's game object to be disabled
/// </summary>

public enum DisableCondition
{
	DisableAfterReverse = -1,
	DoNotDisable = 0,
	DisableAfterForward = 1,
}
/// <summary>
/// Condition that must be met for the tween's game object to be enabled
/// </summary>

public enum EnableCondition
{
	DoNothing = 0,
	EnableThenPlay = 1,
}

/// <summary>
/// Used by the tweener.
/// </summary>

public enum Trigger
{
	OnClick,
	OnHover,
	OnPress,
	OnHoverTrue,
	OnHoverFalse,
	OnPressTrue,
	OnPressFalse,
	OnActivate,
	OnActivateTrue,
	OnActivateFalse,
	OnDoubleClick,
	OnSelect,
	OnSelectTrue,
	OnSelectFalse,
}
}
