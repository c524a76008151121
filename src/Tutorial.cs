using UnityEngine;
using System.Collections.Generic;

/*
 * The WinTutorial window: shows the step curStep (the game waits meanwhile); closing it moves on
 * to the next step.
 */
public class Tutorial : BaseWindow
{
	public static Tutorial runtime;
	public static int curStep;

	public List<GameObject> steps;

	void Awake()
	{
		runtime = this;
		for (int i = 0; i < steps.Count; i++)
			steps[i].SetActive(i == curStep);

		if (GameController.runtime != null)
			GameController.runtime.isPaused = true;
	}

	void btnCloseClick(BaseButton btn)
	{
		curStep++;
		MenuController.runtime.openedWindows.Pop();
		Destroy(gameObject);
	}

	void OnDestroy()
	{
		if (runtime == this)
			runtime = null;
		if (GameController.runtime != null)
			GameController.runtime.isPaused = false;
	}
}
