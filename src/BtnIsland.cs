/*
 * Keeps label and avatar references for an island button and hides its letter label on Awake.
 */
using UnityEngine;

public class BtnIsland : MonoBehaviour
{
	public UILabel lbl_starsCount;
	public UILabel lbl_LatinLetter;
	
	public FriendsAvatars friendsAvatars;

	void Awake ()
	{
		lbl_LatinLetter.enabled = false;
	}	
}
