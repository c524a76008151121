/*
 * When it wakes, in the editor too, gives every child UISprite the assigned atlas.
 */
using UnityEngine;

[ExecuteInEditMode]
public class hr_Atlac_Setter : MonoBehaviour
{
	public UIAtlas myAtlac;

	void Awake()
	{
		if (myAtlac == null)
			return;
		
		UISprite[] uispr = GetComponentsInChildren<UISprite>();
		foreach (UISprite a in uispr)
			a.atlas = myAtlac;
	}
}
