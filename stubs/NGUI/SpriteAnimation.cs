// Stands in for the interface kit's UISpriteAnimation: it shows, one after the other at `framesPerSecond`,
// the sprites of its UISprite's atlas whose names start with `namePrefix` (in name order). At the end it
// starts over when `loop`, else stops and calls onFinished. `mIndex` is the frame shown, `direction` the
// way the frames run (always forward: 1); at most one frame is stepped per Update, so no frame is skipped.
using System.Collections.Generic;
using UnityEngine;

public class UISpriteAnimation : MonoBehaviour
{
	public int framesPerSecond = 30;
	public string namePrefix = "";
	public bool loop = true;
	public System.Action<UISpriteAnimation> onFinished;

	public int mIndex;
	public int direction = 1;

	UISprite mSprite;
	List<string> mFrames;
	float mDelta;
	bool mActive = true;

	void Start() { Rebuild(); }

	void Rebuild()
	{
		mSprite = GetComponent<UISprite>();
		mFrames = new List<string>();
		if (mSprite != null && mSprite.atlas != null)
			foreach (string n in mSprite.atlas.spriteNames)
				if (n.StartsWith(namePrefix ?? "", System.StringComparison.Ordinal)) mFrames.Add(n);
		mFrames.Sort(System.StringComparer.Ordinal);
	}

	void Update()
	{
		if (!mActive || framesPerSecond <= 0) return;
		if (mFrames == null) Rebuild();
		if (mFrames.Count == 0) return;
		mDelta += Time.deltaTime;
		float rate = 1f / framesPerSecond;
		if (mDelta < rate) return;
		mDelta = Mathf.Min(mDelta - rate, rate);

		int next = mIndex + 1;
		if (next >= mFrames.Count)
		{
			if (!loop)
			{
				mActive = false;
				if (onFinished != null) onFinished(this);
				return;
			}
			next = 0;
		}
		mIndex = next;
		mSprite.spriteName = mFrames[mIndex];
	}

	// Back to the first frame, playing.
	public void Reset()
	{
		mActive = true;
		mIndex = 0;
		mDelta = 0f;
		if (mFrames == null) Rebuild();
		if (mFrames.Count > 0) mSprite.spriteName = mFrames[0];
	}
}
