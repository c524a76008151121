// Stands in for the interface kit's layout and input parts: UIPanel, UIDrawCall.Clipping, UIDraggablePanel,
// UICenterOnChild, UIAnchor, UIRoot, UICamera, UIButtonMessage, UIGrid and NGUITools.AddChild.
// Units are the kit's: under the root one unit is a pixel. A panel's clipRange is (center x, center y,
// width, height) in the panel's own space; dragging moves the panel and shifts clipRange the other way,
// so the clip stays where it is on screen and the contents slide under it.
using UnityEngine;

public static class UIDrawCall
{
	public enum Clipping { None }
}

public class UIPanel : MonoBehaviour
{
	public UIDrawCall.Clipping clipping = UIDrawCall.Clipping.None;
	public Vector4 clipRange;

	// The kit rebuilds its draw calls here; nothing is drawn in this stand-in, so nothing goes stale.
	public void Refresh() { }
}

public class UIDraggablePanel : MonoBehaviour
{
	public UIPanel panel { get { return GetComponent<UIPanel>(); } }

	// The player's `drag` sends pointer movement in pixels.
	void OnDrag(Vector2 delta) { MoveRelative(new Vector3(delta.x, delta.y, 0f)); }

	// Moves the contents by `d` (parent units), keeping the clip in place.
	internal void MoveRelative(Vector3 d)
	{
		transform.localPosition += d;
		UIPanel p = panel;
		if (p == null) return;
		Vector3 s = transform.localScale;
		Vector4 c = p.clipRange;
		c.x -= d.x / s.x;
		c.y -= d.y / s.y;
		p.clipRange = c;
	}
}

// Springs the enclosing draggable panel until this object is at the centre of its clip.
// Starts by itself once `inited`, or on Recenter(); calls onFinished on arrival; a oneShot one then removes itself.
public class UICenterOnChild : MonoBehaviour
{
	public bool oneShot;
	public float springStrength = 8f;
	public bool inited;
	public System.Action onFinished;

	bool mStarted, mMoving;

	public void Recenter() { mMoving = true; }

	void Update()
	{
		if (inited && !mStarted) { mStarted = true; mMoving = true; }
		if (!mMoving) return;
		UIDraggablePanel dp = null;
		for (Transform t = transform.parent; t != null && dp == null; t = t.parent) dp = t.GetComponent<UIDraggablePanel>();
		if (dp == null) { mMoving = false; return; }

		Transform pt = dp.transform;
		UIPanel p = dp.panel;
		Vector3 ls = pt.lossyScale, s = pt.localScale;
		Vector3 rel = transform.position - pt.position;
		Vector2 off = new Vector2(rel.x / ls.x, rel.y / ls.y);
		if (p != null) off -= new Vector2(p.clipRange.x, p.clipRange.y);

		float k = 1f - Mathf.Exp(-springStrength * Time.deltaTime);
		bool arrived = off.magnitude * (1f - k) < 0.05f;
		if (arrived) k = 1f;
		dp.MoveRelative(new Vector3(-off.x * s.x * k, -off.y * s.y * k, 0f));
		if (!arrived) return;

		mMoving = false;
		if (onFinished != null) onFinished();
		if (oneShot) Destroy(this);
	}
}

// Keeps its object at a side of a widget (widgetContainer) or of the camera's view.
public class UIAnchor : MonoBehaviour
{
	public enum Side { Left, TopLeft, TopRight, Right, Center }

	public Side side = Side.Center;
	public Camera uiCamera;
	public UIWidget widgetContainer;

	static readonly float[] fx = { 0f, 0f, 1f, 1f, 0.5f };
	static readonly float[] fy = { 0.5f, 1f, 1f, 0.5f, 0.5f };

	void Update()
	{
		float x = fx[(int)side], y = fy[(int)side];
		Vector3 pos = transform.position;
		if (widgetContainer != null)
		{
			Vector2 min, max;
			widgetContainer.WorldBounds(out min, out max);
			pos.x = min.x + (max.x - min.x) * x;
			pos.y = min.y + (max.y - min.y) * y;
		}
		else
		{
			Camera cam = uiCamera != null ? uiCamera : UICamera.mainCamera;
			if (cam == null) cam = Camera.main;
			if (cam == null) return;
			Vector3 w = cam.ViewportToWorldPoint(new Vector3(x, y, pos.z - cam.transform.position.z));
			pos.x = w.x;
			pos.y = w.y;
		}
		transform.position = pos;
	}
}

// Marks the top of an interface (its GameObject also carries the UIPanel).
public class UIRoot : MonoBehaviour { }

// The interface's event camera: which kinds of pointer input the interface takes.
// The player's click and drag ask it (useMouse) before sending the kit's messages.
public class UICamera : MonoBehaviour
{
	public bool useMouse = true;
	public bool useTouch = true;

	// The camera of the first interface camera in the scene.
	public static Camera mainCamera
	{
		get
		{
			UICamera c = FindObjectOfType<UICamera>();
			return c != null ? c.GetComponent<Camera>() : null;
		}
	}
}

// On a click, sends functionName to target (itself when none).
public class UIButtonMessage : MonoBehaviour
{
	public GameObject target;
	public string functionName;

	void OnClick()
	{
		if (!enabled || string.IsNullOrEmpty(functionName)) return;
		GameObject t = target != null ? target : gameObject;
		t.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}

// Lays out its active children in child order along one row of cells (the kit's default layout).
public class UIGrid : MonoBehaviour
{
	public float cellWidth = 200f;

	public void Reposition()
	{
		int x = 0;
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform t = transform.GetChild(i);
			if (!t.gameObject.activeSelf) continue;
			t.localPosition = new Vector3(x++ * cellWidth, 0f, t.localPosition.z);
		}
	}
}

public static class NGUITools
{
	// A copy of prefab under parent, at its origin, unrotated, scale one, on the parent's layer.
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = (GameObject)Object.Instantiate(prefab);
		if (parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}
}
