using UnityEngine;

/*
 * One slot of the in-game boost wheel: setting boostInfo shows that boost's ball sprite.
 */
public class WheelElement : MonoBehaviour
{
	public Wheel parent;

	public UISprite visual;
	public UISprite sprite_locked;
	public UISprite sprite_bought;

	private BoostInfo _boostInfo;

	public BoostInfo boostInfo
	{
		get
		{
			return _boostInfo;
		}
		set
		{
			_boostInfo = value;
			if (value == null || visual == null || GameController.runtime == null)
				return;
			var materials = GameController.runtime.boostsMaterials;
			int index = (int)value.type;
			visual.spriteName = index < materials.Count ? materials[index] : string.Empty;
		}
	}
}
