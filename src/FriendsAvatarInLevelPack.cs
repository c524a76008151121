using UnityEngine;

/*
 * Friends' avatars on a level button of an island: one child UITexture each, in a row.
 */
public class FriendsAvatarInLevelPack : MonoBehaviour
{
	private int _count;

	public void add(Texture avatar)
	{
		GameObject go = new GameObject("friendAvatar");
		go.transform.parent = transform;
		go.transform.localPosition = new Vector3(_count * 18f, 0, -1);
		go.transform.localScale = new Vector3(30, 30, 1);
		go.AddComponent<UITexture>().mainTexture = avatar;
		_count++;
	}
}
