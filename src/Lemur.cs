/*
 * Places the thrower at the bottom centre of the main camera view every frame and runs the throw
 * cycle. While the throw animation plays, Update calls throwBubble once when frame 12 is reached
 * going forward. When the animation ends, the normal pose returns and the next bubble is prepared.
 * creatNewMovingBubble instantiates one MovingBubble at bubblePoint and shows the following queued
 * sprite on Bird's bubble. getNewMovingBubble hands that prepared instance over and clears it.
 */
using UnityEngine;
using System.Collections.Generic;
using Object = UnityEngine.Object;

public class Lemur : MonoBehaviour
{
	public static Lemur runtime;
	
	public GameObject bubblePoint;
    public GameObject normalLemur;
    public GameObject sadLemur;
    public GameObject winLemur;
	public GameObject throwLemur;
    public GameObject bubblePoint_physics;

    public List<Vector3> throwDeltas;

    private bool ballThrowed = false;
	
	private MovingBubble _newMovingBubble;
	
	private bool _forbidCreating;
	
	/// <summary>
	/// Registers the static reference and deactivates the object. Update is then called directly so
	/// the position is set even though frame updates stop while inactive.
	/// </summary>
	private void Awake()
	{
		runtime = this;
		
		gameObject.SetActive(false);
		
		Update();
	}

    void Start()
    {
        // Creates a point with bubblePoint's local transform under the same parent, then moves it
        // one level up the hierarchy. Reparenting keeps its world placement.
        bubblePoint_physics = new GameObject("bubblePoint_physics");
        bubblePoint_physics.transform.parent = bubblePoint.transform.parent;
        bubblePoint_physics.transform.localScale = bubblePoint.transform.localScale;
        bubblePoint_physics.transform.localRotation = bubblePoint.transform.localRotation;
        bubblePoint_physics.transform.localPosition = bubblePoint.transform.localPosition;
        bubblePoint_physics.transform.parent = bubblePoint_physics.transform.parent.parent;
    }

    void OnEnable()
    {
        Update();
        // Assigns, rather than adds, the finish callback on the first sprite animation under
        // throwLemur, including inactive children, so enabling the object again does not stack
        // callbacks.
        throwLemur.GetComponentsInChildren<UISpriteAnimation>(true)[0].onFinished = onThrowAnimFinished;
    }

    void Update()
    {
        // Viewport (0.5, -0.03) at depth 10 is the horizontal centre just below the screen. The
        // result is raised 4.5 units, or 4.2 on a 3:4 screen.
        Vector3 pos = Camera.main.ViewportToWorldPoint(new Vector3(0.5f, -0.03f, 10f));
        if (CheckerAspectRatio.isThreeByFour())
            pos.y -= 0.3f;
        pos.y += 4.5f;
        transform.position = pos;

        // ballThrowed keeps the throw from firing on every frame the animation rests on frame 12.
        // It is reset when the animation finishes.
        if (throwLemur.activeSelf && throwLemur.GetComponentsInChildren<UISpriteAnimation>(true)[0].mIndex == 12 && throwLemur.GetComponentsInChildren<UISpriteAnimation>(true)[0].direction == 1 && !ballThrowed)
        {
            GameController.runtime.throwBubble();
            ballThrowed = true;
        }
    }

    private void onThrowAnimFinished(UISpriteAnimation anim)
    {
        throwLemur.SetActive(false);
        normalLemur.SetActive(true);

        creatNewMovingBubble();
        GameController.runtime.ojUIObjects.GetComponent<UIPanel>().Refresh();
        ballThrowed = false;
    }
	
	private void OnDestroy()
	{
		runtime = null;
	}
	
	/// <summary>
	/// Returns the prepared bubble and clears the field so the next creation can prepare another.
	/// Returns null when none is prepared.
	/// </summary>
	public MovingBubble getNewMovingBubble()
	{
		MovingBubble result = _newMovingBubble;
		
		if (result != null)
			_newMovingBubble = null;
		
		return result;
	}
	
	public void creatNewMovingBubble()
	{
		// At most one prepared bubble exists, and creation stops for good once
		// forbidCreatingMovingBubble has been called.
		if (_newMovingBubble != null || _forbidCreating == true) 
            return;
		
		int availableBubbles = GameController.runtime.availableBubbles;
		GameObject prefab = GameController.runtime.prefab_MovingBubble;

		if (availableBubbles > 0)
		{
			_newMovingBubble = ((GameObject)Instantiate(prefab)).GetComponent<MovingBubble>();
            _newMovingBubble.gameObject.layer = LayerMask.NameToLayer("Default");
			_newMovingBubble.transform.parent = GameController.runtime.ojUIObjects.transform;
			// The new bubble takes queue entry 0 and Bird shows entry 1, so the queue needs two
			// entries when more than one bubble is available.
			_newMovingBubble.GetComponent<UISprite>().spriteName = GameController.runtime.ballsSpriteNameQueue[0];
			// Set on both the rigidbody and the transform so physics starts from the same spot,
			// 0.1 in front of bubblePoint.
			Vector3 newPosition = bubblePoint.transform.position + new Vector3(0, 0, -0.1f);
			_newMovingBubble.rigidbody.position = newPosition;
			_newMovingBubble.transform.position = newPosition;
		}

		if (availableBubbles > 1)
		{
			Bird.runtime.bubble.SetActive(true);
			Bird.runtime.bubble.GetComponent<UISprite>().spriteName = GameController.runtime.ballsSpriteNameQueue[1];
		}
		else
		{
			Bird.runtime.bubble.SetActive(false);
		}
	}
		
	public void deleteMovingBubble()
	{
		// Destroys both the prepared bubble and the one in flight, where each exists.
		if (_newMovingBubble != null)
			Destroy(_newMovingBubble.gameObject);
		
		if (GameController.runtime.curMovingBubble != null)
			Destroy(GameController.runtime.curMovingBubble.gameObject);
	}
	
	public void forbidCreatingMovingBubble()
	{
		_forbidCreating = true;
	}
	
}
