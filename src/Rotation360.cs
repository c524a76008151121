/*
 * Spins the object around z by Speed degrees per frame in a randomly chosen direction; once more
 * than a full turn accumulates without Loop, it resets rotation and pauses for Delay seconds
 * before spinning again.
 */
using UnityEngine;


public class Rotation360 : MonoBehaviour
{
	//================ Properties ===============
    public float Delay;
    public float Speed;
    public bool Loop;
	
	private float mDelay;
	private float mCirkle;

	//=============== Methods ============
	
	void Start()
	{
            this.Speed *= Random.value > 0.5f ? (-1) : (1);
	}

	void Update()
    {
        if (mDelay > 0)
        {
            mDelay -= Time.deltaTime;
            mCirkle = 0;
        }
        else if (Mathf.Abs(mCirkle) > 360 && !this.Loop)
        {
            this.mDelay = Delay;
            mCirkle = 0;
            transform.localRotation = Quaternion.identity;
        }
        else
        {
            mCirkle += this.Speed;
            transform.Rotate(new Vector3(0, 0, this.Speed));
        }
        
    }
}
