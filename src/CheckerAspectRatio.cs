/*
 * Classifies the screen by the ratio height / width into three bands: below 1.4, 1.4 to 1.7
 * inclusive, and above 1.7, so exactly one method returns true; e.g. 1024x768 gives 1.33
 * (three-by-four) and 1920x1080 gives 1.78 (nine-by-sixteen).
 */
using UnityEngine;

public static class CheckerAspectRatio
{
	static public bool isThreeByFour()
	{
		float ratio = (float)(Screen.height) / (float)(Screen.width);
		return ratio < 1.4f;
	}
	
	static public bool isNineBySixteen()
	{
		float ratio = (float)(Screen.height) / (float)(Screen.width);
		return ratio > 1.7f;
	}
	
	static public bool isTwoByThree()
	{
		float ratio = (float)(Screen.height) / (float)(Screen.width);
		return (ratio >= 1.4f && ratio <= 1.7f);
	}
}
