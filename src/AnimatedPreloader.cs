/*
 * Starts loading a scene asynchronously as soon as this object starts, either the name held in the
 * static levelToload or "MainWindow" when that is empty.
 */
using UnityEngine;

public class AnimatedPreloader : MonoBehaviour
{
    public static string levelToload = string.Empty;

	// Use this for initialization
	void Start () {
        if (levelToload == string.Empty)
            Application.LoadLevelAsync("MainWindow");
        else
            Application.LoadLevelAsync(levelToload);
	}
}
