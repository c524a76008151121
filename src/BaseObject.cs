/*
 * Copies the component's own transform, game object and physics components into private fields
 * that hide the inherited properties of the same names.
 */
using Object = UnityEngine.Object;
using UnityEngine;



public class BaseObject : MonoBehaviour
{
	
	private new Transform transform;
	private new GameObject gameObject;
	private new Animation animation;
	private new Rigidbody rigidbody;
	private new Collider collider;
	
	/// <summary>
	/// The fields are filled only here, so components added after wake are not seen by them.
	/// </summary>
	private void Awake()
	{
		transform = base.transform;
		gameObject = base.gameObject;
		animation = base.animation;
		rigidbody = base.rigidbody;
		collider = base.collider;
	}
	
}
