/*
 * Turns a texture into a round avatar by copying a centred square out of it and then clearing
 * every pixel outside the inscribed circle to transparent.
 */
using UnityEngine;

public class CutterAvatars : MonoBehaviour
{
	static public Texture2D roundingTexture(Texture texture)
	{
		// The input must really be a Texture2D whose pixels can be read; otherwise t is null and
		// reading t.width throws.
		Texture2D t = texture as Texture2D;
		// The square side is the shorter edge minus 2, and the crop origin centres it; e.g. 100x80
		// gives side 78 and origin (11, 1).
		int textureSize = Mathf.Min(t.width, t.height) - 2;
		Vector2 cutter = Vector2.zero;
		
		cutter.x = (Mathf.FloorToInt((t.width - textureSize)/2f));
		cutter.y = (Mathf.FloorToInt((t.height - textureSize)/2f));

		Texture2D floatTexture = new Texture2D(textureSize, textureSize, TextureFormat.ARGB32, false);
		
		floatTexture.SetPixels(t.GetPixels((int)cutter.x, (int)cutter.y, textureSize, textureSize));
		floatTexture.Apply(false, false);

		// Only about one quarter is scanned, and each pixel outside radius side/2 is mirrored into
		// all four corners; with side 78, the corner (0,0) has r = sqrt(39²+39²) ≈ 55 > 39, so all
		// four corners are cleared.
		for(int i = 0; i < textureSize/2 + 2; ++i)
		{
			for(int j = 0; j < textureSize/2 + 2; ++j)
			{
				int x = i - textureSize/2;
				int y = j - textureSize/2;
				float r = Mathf.Sqrt(x*x + y*y);
				if(r > textureSize/2f)
				{
					Color transparent = new Color(0,0,0,0);
					floatTexture.SetPixel(i, j, transparent);
					floatTexture.SetPixel(i, textureSize-1-j, transparent);
					floatTexture.SetPixel(textureSize-1-i, j, transparent);
					floatTexture.SetPixel(textureSize-1-i, textureSize-1-j, transparent);
				}
			}
		}
		
		floatTexture.Apply(false);

		return floatTexture;
	}
}
