/*
 * Shows one goal's text and reveals the tick sprite when the goal is complete.
 */
using UnityEngine;

public class GoalsItem : MonoBehaviour
{
	public UILabel message;
	public UISprite complete;
	
	public void init(string text, bool isCompleted)
	{
		message.text = text;
		
		// False never hides the tick; it only leaves the sprite as the prefab set it.
		if(isCompleted)
		{
			complete.gameObject.SetActive(true);
		}
	}
}
