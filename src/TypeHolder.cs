/*
 * Stores a Unity primitive shape type as a field on a game object.
 */
using UnityEngine;

public class TypeHolder : MonoBehaviour
{
	public PrimitiveType type;
}
