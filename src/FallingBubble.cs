using UnityEngine;

/*
 * A ball that falls under gravity (a dropped ball, or a win firework thrown up first) and on
 * touching the floor adds its score as drop bonus and is gone.
 */
public class FallingBubble : MonoBehaviour
{
	public int score;
	public Bubble.Type type;
	public bool isGoingDownOnStart = true;

	private bool _landed;

	void Start()
	{
		if (rigidbody == null)
			gameObject.AddComponent<Rigidbody>();
		if (isGoingDownOnStart)
			rigidbody.velocity = new Vector3(Random.value - 0.5f, 0, 0);
		else
			rigidbody.velocity = new Vector3((Random.value - 0.5f) * 4f, 8f + Random.value * 2f, 0);
	}

	void OnTriggerEnter(Collider other)
	{
		if (_landed || other.gameObject.layer != LayerMask.NameToLayer("Floor"))
			return;
		_landed = true;
		GameController.score += score;
		if (GameController.runtime != null)
			GameController.runtime.gainedDropBonus += score;
		Destroy(gameObject);
	}
}
