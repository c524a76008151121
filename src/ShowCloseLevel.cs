/*
 * Empty component: its Start method has no body and does nothing.
 */
using UnityEngine;

public class ShowCloseLevel : MonoBehaviour
{

	void Start ()
	{
	}
}
