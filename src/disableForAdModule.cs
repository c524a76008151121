/*
 * A component whose Start is empty; it has no behaviour of its own.
 */
using UnityEngine;

public class disableForAdModule : MonoBehaviour {
	void Start () {
	
	}
}
