// Stands in for the interface kit's tweens: UITweener and TweenPosition, TweenScale, TweenAlpha, TweenColor.
// A tween runs while enabled, on simulated time (Time.deltaTime each Update): its factor goes 0 -> 1 over
// `duration`, eased by `method`, and is applied from `from` to `to`. A Once tween that ends switches
// itself off, calls onFinished and sends callWhenFinished to eventReceiver; enabling it again replays it.
// PingPong goes back and forth for as long as it is enabled.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Method { Linear, EaseIn, EaseOut, EaseInOut }
	public enum Style { Once, PingPong }

	public Method method = Method.Linear;
	public Style style = Style.Once;
	public float duration = 1f;
	public GameObject eventReceiver;
	public string callWhenFinished;
	public System.Action<UITweener> onFinished;

	float mFactor;
	int mDir = 1;
	bool mEnded;

	protected void Update()
	{
		if (mEnded) Rewind(); // switched on again after it ended: play it again
		mFactor += mDir * (duration > 0f ? Time.deltaTime / duration : 1f);
		if (style == Style.PingPong)
		{
			if (mFactor > 1f) { mFactor = 2f - mFactor; mDir = -1; }
			else if (mFactor < 0f) { mFactor = -mFactor; mDir = 1; }
		}
		bool end = style == Style.Once && mFactor >= 1f;
		if (end) mFactor = 1f;
		Sample(mFactor);
		if (end) Finish();
	}

	void Finish()
	{
		mEnded = true;
		enabled = false;
		System.Action<UITweener> f = onFinished;
		if (f != null) f(this);
		if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
			eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
	}

	void Rewind()
	{
		mEnded = false;
		mFactor = 0f;
		mDir = 1;
	}

	// Back to the start, showing the `from` value.
	public void Reset()
	{
		Rewind();
		Sample(0f);
	}

	void Sample(float factor)
	{
		float t = factor;
		switch (method)
		{
			case Method.EaseIn: t = 1f - Mathf.Cos(factor * Mathf.PI * 0.5f); break;
			case Method.EaseOut: t = Mathf.Sin(factor * Mathf.PI * 0.5f); break;
			case Method.EaseInOut: t = 0.5f - 0.5f * Mathf.Cos(factor * Mathf.PI); break;
		}
		OnUpdate(t);
	}

	protected abstract void OnUpdate(float t);

	// Adds (or reuses) a T on go and starts it afresh for `duration`.
	protected static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T c = go.GetComponent<T>();
		if (c == null) c = go.AddComponent<T>();
		c.Rewind();
		c.duration = duration;
		c.style = Style.Once;
		c.eventReceiver = null;
		c.callWhenFinished = null;
		c.onFinished = null;
		c.enabled = true;
		return c;
	}

	protected static Vector3 Lerp(Vector3 a, Vector3 b, float t) { return a + (b - a) * t; }
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float t) { transform.localPosition = Lerp(from, to, t); }

	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
	{
		TweenPosition c = Begin<TweenPosition>(go, duration);
		c.from = go.transform.localPosition;
		c.to = pos;
		return c;
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;
	public System.Action<TweenScale> onUpdate;

	public Vector3 scale
	{
		get { return transform.localScale; }
		set { transform.localScale = value; }
	}

	protected override void OnUpdate(float t)
	{
		scale = Lerp(from, to, t);
		if (onUpdate != null) onUpdate(this);
	}

	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale c = Begin<TweenScale>(go, duration);
		c.from = go.transform.localScale;
		c.to = scale;
		return c;
	}
}

// Fades the widgets of its object and of the objects under it.
public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	protected override void OnUpdate(float t)
	{
		foreach (UIWidget w in GetComponentsInChildren<UIWidget>()) w.alpha = from + (to - from) * t;
	}
}

public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	protected override void OnUpdate(float t)
	{
		UIWidget w = GetComponentInChildren<UIWidget>();
		if (w != null)
			w.color = new Color(from.r + (to.r - from.r) * t, from.g + (to.g - from.g) * t, from.b + (to.b - from.b) * t, from.a + (to.a - from.a) * t);
	}
}
