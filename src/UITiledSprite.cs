/*
 * A sliced sprite that always reports the tiled draw type.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UITiledSprite : UISlicedSprite
{
	public override Type type
	{
		get
		{
			return Type.Tiled;
		}
	}
}
