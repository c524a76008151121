/*
 * Holds one player's id, name, reached level and avatar texture; the copy constructor shares the
 * same texture reference rather than copying pixels.
 */
using System;
using UnityEngine;
    
[Serializable] 
public class UserInformation
{
	public string id;
	public string name;
	
	[NonSerialized]
	public Texture2D avatar;
	public int currentLevel;
	
	public UserInformation(UserInformation ui)
	{
		id = ui.id;
		name = ui.name;
		avatar = ui.avatar;
		currentLevel = ui.currentLevel;
	}
	
	public UserInformation()
	{
		id = string.Empty;
		name = string.Empty;
		avatar = null;
		currentLevel = 0;
	}
}
