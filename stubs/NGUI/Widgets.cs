// Stands in for the interface kit's widgets: UIWidget, UIBasicSprite, UISprite, UISlicedSprite, UILabel,
// UITexture and UIAtlas. There is no art: a widget keeps its state, and the player's `show` prints it.
// A widget's size follows the kit's old rule: its transform's scale is its size in pixels (a label's
// scale is its font size, its text about half a font size wide per character).
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	// A pivot's value is its cell in a 3 x 3 grid, row by row from the top left.
	public enum Pivot { TopLeft = 0, TopRight = 2, Left = 3, Center = 4, BottomLeft = 6, BottomRight = 8 }

	public Color color = Color.white;
	public Pivot pivot = Pivot.Center;
	public int depth;

	public float alpha
	{
		get { return color.a; }
		set { Color c = color; c.a = value; color = c; }
	}

	// No art to measure: the size stays; the position goes to whole pixels.
	public void MakePixelPerfect()
	{
		Vector3 p = transform.localPosition;
		transform.localPosition = new Vector3(Mathf.RoundToInt(p.x), Mathf.RoundToInt(p.y), p.z);
	}

	// Moves the widget so that its rectangle lies within what the camera sees (none: nothing).
	public void restrictWithinCamera(Camera cam)
	{
		if (cam == null) return;
		Vector2 min, max;
		WorldBounds(out min, out max);
		float d = transform.position.z - cam.transform.position.z;
		Vector3 vmin = cam.ViewportToWorldPoint(new Vector3(0f, 0f, d));
		Vector3 vmax = cam.ViewportToWorldPoint(new Vector3(1f, 1f, d));
		transform.position += new Vector3(Shift(min.x, max.x, vmin.x, vmax.x), Shift(min.y, max.y, vmin.y, vmax.y), 0f);
	}

	static float Shift(float lo, float hi, float vlo, float vhi)
	{
		if (lo < vlo) return vlo - lo;
		if (hi > vhi) return Mathf.Max(vhi - hi, vlo - lo);
		return 0f;
	}

	// Size in local units before the transform's scale.
	internal virtual Vector2 relativeSize { get { return Vector2.one; } }

	// Where the pivot sits in the rectangle: (0,0) bottom left, (1,1) top right.
	internal Vector2 pivotOffset
	{
		get
		{
			int i = (int)pivot;
			return new Vector2((i % 3) * 0.5f, 1f - (i / 3) * 0.5f);
		}
	}

	internal void WorldBounds(out Vector2 min, out Vector2 max)
	{
		Vector3 s = transform.lossyScale;
		Vector2 size = relativeSize;
		float w = size.x * s.x, h = size.y * s.y;
		Vector2 po = pivotOffset;
		Vector3 p = transform.position;
		float x0 = p.x - po.x * w, y0 = p.y - po.y * h;
		min = new Vector2(Mathf.Min(x0, x0 + w), Mathf.Min(y0, y0 + h));
		max = new Vector2(Mathf.Max(x0, x0 + w), Mathf.Max(y0, y0 + h));
	}

	internal string Tail()
	{
		return color.a < 1f ? " alpha " + color.a.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) : "";
	}
}

public class UIBasicSprite : UIWidget
{
	public enum Type { Simple, Sliced, Tiled, Filled }

	Type mType = Type.Simple;
	float mFill = 1f;

	public virtual Type type
	{
		get { return mType; }
		set { mType = value; }
	}

	public float fillAmount
	{
		get { return mFill; }
		set { mFill = Mathf.Clamp01(value); }
	}
}

public class UISprite : UIBasicSprite
{
	public UIAtlas atlas;
	public string spriteName = "";

	internal override string Describe()
	{
		if (!enabled) return null;
		string s = "sprite " + spriteName;
		if (type == Type.Filled) s += " fill " + fillAmount.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
		return s + Tail();
	}
}

public class UISlicedSprite : UISprite
{
	public UISlicedSprite() { type = Type.Sliced; }
}

public class UILabel : UIWidget
{
	public enum Effect { None, Outline }

	public string text = "";
	public Effect effectStyle = Effect.None;
	public Color effectColor = Color.black;
	public bool isRoundPosition = true;

	internal override Vector2 relativeSize
	{
		get
		{
			string[] lines = (text ?? "").Split('\n');
			int longest = 0;
			foreach (string l in lines) longest = Mathf.Max(longest, l.Length);
			return new Vector2(longest * 0.5f, lines.Length);
		}
	}

	internal override string Describe()
	{
		if (!enabled) return null;
		return "\"" + (text ?? "").Replace("\n", "\\n") + "\"" + Tail();
	}
}

public class UITexture : UIWidget
{
	public Texture mainTexture;

	internal override string Describe()
	{
		if (!enabled) return null;
		return "texture " + (mainTexture != null ? mainTexture.name : "none") + Tail();
	}
}

// A sprite sheet: here only the names of its sprites (UISpriteAnimation finds its frames by prefix).
public class UIAtlas : MonoBehaviour
{
	public List<string> spriteNames = new List<string>();
}
