/*
 * Keeps a label on screen for destroyDelay seconds, then fades it and moves it upward, and
 * destroys it after one more destroyDelay.
 */
using UnityEngine;

public class ScorePopupLabel : MonoBehaviour
{
	public float destroyDelay = 1f;
	private float _delay;

	private UILabel label;
	private TweenPosition tweenPos;
	private TweenAlpha tweenAlpha;
	
	private bool isDestroyInThisCycle;
	public static int count = 0;

	void Start ()
	{
		// Counts each label that starts; nothing shown here lowers the count.
		count ++;
		_delay = 0;
		
		label = GetComponent<UILabel>();
		tweenPos = GetComponent<TweenPosition>();
		tweenAlpha = GetComponent<TweenAlpha>();

		label.restrictWithinCamera(Camera.main);

		isDestroyInThisCycle = false;
	}
	
	void Update ()
	{
		_delay += Time.deltaTime;
		
		// With destroyDelay 1, the fade starts at about 1 second and the object is destroyed at
		// about 2.
		if (_delay >= destroyDelay)
		{
			// If either tween is missing, the label is destroyed at the first expiry.
			if (!isDestroyInThisCycle && tweenPos != null && tweenAlpha != null)
			{
				_delay = 0;
				
				tweenAlpha.enabled = true;
				if (label != null)
				{
					label.effectStyle = UILabel.Effect.None;
				}
				tweenPos.from = transform.position;
				// Rises by twice its local y scale, starting from its current world position.
				tweenPos.to = transform.position + new Vector3(0, transform.localScale.y * 2, 0);
				tweenPos.enabled = true;
				
				isDestroyInThisCycle = true;
			}
			else
			{
				Destroy(gameObject);
			}
		}
	}
}
