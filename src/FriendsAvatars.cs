using UnityEngine;
using System.Collections.Generic;

/*
 * Friends' avatars on an island button of the map: one child UITexture each, side by side.
 */
public class FriendsAvatars : MonoBehaviour
{
	private List<GameObject> _avatars = new List<GameObject>();

	public void add(Texture avatar)
	{
		GameObject go = new GameObject("friendAvatar");
		go.transform.parent = transform;
		go.transform.localPosition = new Vector3(_avatars.Count * 24f, 0, -1);
		go.transform.localScale = new Vector3(40, 40, 1);
		go.AddComponent<UITexture>().mainTexture = avatar;
		_avatars.Add(go);
	}

	public void deleteAll()
	{
		foreach (var go in _avatars)
		{
			if (go != null)
				Destroy(go);
		}
		_avatars.Clear();
	}
}
