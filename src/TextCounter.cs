/*
 * Animates a UILabel that counts up from zero to count by adding a fixed step each frame; call
 * Restart after changing count to recompute the step and start again.
 */
using UnityEngine;

public class TextCounter : MonoBehaviour {
	public float timeDelay = 0.05f;

	public int count;

	private UILabel lable;

	private float startCount;
	private float deltaCount;


	// Use this for initialization
	void Start () {
		lable = transform.GetComponent<UILabel>();

		Restart();

	}

	public void Restart(){
		// Integer division: count 100 gives a step of 3 and reaches 100 after 34 frames, while
		// count 20 gives 0, which is replaced by 1 below.
		deltaCount = count / 30;

		if (deltaCount == 0 && count != 0){
			deltaCount = 1;
		}

		startCount = 0;

	}
	
	// Update is called once per frame
	void Update () {
		if(count != 0 && startCount != count){
			startCount += deltaCount;
			if(startCount > count){startCount = count;}
			lable.text = ((int)startCount).ToString();
		}
	}
}
