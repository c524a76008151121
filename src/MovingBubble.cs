/*
 * Moves a thrown bubble at constant speed in FixedUpdate, optionally along a chain of key
 * positions, and hands it to the grid when it touches the roof. Start puts the current position at
 * the front of keyPositions and aims at the next one. FixedUpdate snaps onto each key position in
 * turn and turns toward the following one. Walls mirror the horizontal speed once the path is used
 * up, and the static lastPos and lastMatName hold the latest position and sprite name.
 */
using UnityEngine;
using Object = UnityEngine.Object;
using System.Collections.Generic;

public class MovingBubble : MonoBehaviour
{
	public bool collisionHandled;
	public Vector3 speed;
	public bool bounceShot;
		
	public static Vector3 lastPos;
	public static string lastMatName;
	
	public GameObject particles;

	public GameObject bubbleToBounce;

    public List<Vector3> keyPositions;

	private void Awake()
	{
		bounceShot = false;
		// Starts 2 units in front of Lemur's bubblePoint, so Lemur.runtime must be set when this
		// object wakes.
		transform.position = Lemur.runtime.bubblePoint.transform.position + new Vector3(0.0f, 0.0f, -2.0f);
	}
	
	private void Start()
	{
        collisionHandled = false;

		// Flattens the depth to 0 so movement stays in the z = 0 plane.
		rigidbody.position = new Vector3(rigidbody.position.x, rigidbody.position.y, 0);
		SoundController.SoundPlay("bubble_throw");
		lastMatName = GetComponent<UISprite>().spriteName;
		
		handleParticles();

        keyPositions.Insert(0, rigidbody.position);

		if (keyPositions.Count > 1)
        {
			// Aims at the first key position at speed 20, raised by 10% to 22, then drops the
			// start point. With one or no key positions the existing speed is kept.
			speed = keyPositions[1] - keyPositions[0];
			speed.z = 0;
			speed = speed.normalized * 20.0f;

            speed *= 1.1f;

            keyPositions.RemoveAt(0);
        }
	}
	
	public void handleParticles()
	{
		if (particles != null)
		{
			Destroy(particles);
			particles = null;
		}
		// Only the two boost sprites get particles. Any other sprite leaves particles null after
		// the old system is destroyed.
		if (GetComponent<UISprite>().spriteName == "boost_lava")
			particles = GameController.runtime.boostsParticles[(int)BoostInfo.Type.B_LAVA_BUBBLE];
		
		if (GetComponent<UISprite>().spriteName == "boost_matching")
			particles = GameController.runtime.boostsParticles[(int)BoostInfo.Type.B_MATCHING_BUBBLES];
		
		if (particles != null)
		{
			particles = Instantiate(particles) as GameObject;
			particles.transform.parent = transform;
			// Placed 3 units in front of the bubble so the particles draw over it.
			particles.transform.position = transform.position + new Vector3(0.0f, 0.0f, -3.0f);
		}
	}
	
	private void FixedUpdate()
	{
        // Moves by speed times the fixed step: 20 units per second at 0.02 s steps is 0.4 units
        // per step.
        rigidbody.MovePosition(rigidbody.position + speed * Time.fixedDeltaTime);

		lastPos = transform.position;
		
		if (bubbleToBounce != null)
		{
			float initialDistance = Vector3.Distance(bubbleToBounce.transform.position, transform.position);
			
			float distance = Vector3.Distance(bubbleToBounce.transform.position, transform.position + speed * Time.fixedDeltaTime);
			
			// Within 1.3 units of bubbleToBounce, when the next step would move away, the target's
			// trigger is fired directly, so a pass that never overlaps still counts as a hit.
			if (initialDistance < 1.3f && distance > initialDistance)
			{
				bubbleToBounce.GetComponent<Bubble>().OnTriggerEnter(collider);
			}
		}

        if (keyPositions.Count > 1)
        {
            float curDistance = Vector3.Distance(keyPositions[0], transform.position);

            // A key position counts as reached within 0.5 units. The bubble snaps onto it and
            // turns toward the next at a flat 20, without the 10% raise used in Start. The last
            // key position is never removed, so movement past it continues straight.
            if (curDistance < 0.5f)
            {
                speed = keyPositions[1] - keyPositions[0];
                speed.z = 0;
                speed = speed.normalized * 20.0f;

                transform.position = keyPositions[0];
                rigidbody.position = keyPositions[0];

                keyPositions.RemoveAt(0); 
            }
        }
	}
	
	private void OnTriggerEnter(Collider other)
	{
		if (enabled == false)
			return;
				
		if (other.gameObject.layer == LayerMask.NameToLayer("Walls"))
		{
            // Walls reflect only once the key path is used up. The flip happens only while moving
            // into that wall, so overlapping it over several steps does not flip back and forth.
            if (keyPositions.Count <= 1)
            {
                if (other.gameObject.name == "wallLeft" && speed.x < 0 || other.gameObject.name == "wallRight" && speed.x > 0)
                    speed.x *= -1;
            }
			bounceShot = true;
		}
		
		if (other.gameObject.layer == LayerMask.NameToLayer("Roof"))
		{
			// Reparented to the grid first so its local position is in grid space for the cell
			// lookup.
			transform.parent = CellGrid.runtime.transform;
			Bubble freezedBubble = Bubble.freezeMovingBubble(this, CellGrid.getPosInGrid(transform.localPosition), true);
			Bubble.handleNewBubble(freezedBubble);
		}
	}
}
