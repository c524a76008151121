/*
 * A one-shot timer component: addOperation arms it, Update counts frame time, and once the delay
 * is passed Now runs the stored action and removes the component, while Dell removes it without
 * running anything.
 */
using UnityEngine;

public class Delay : MonoBehaviour 
{
	float _time;
	float curTime;
	Function _deferredAction;
	
	public delegate void Function();
	
	void Update () 
	{
		curTime+=Time.deltaTime;
		if(curTime>_time)
			Now();
		
	}
	
	public void addOperation(float time, Function action)
	{
		_time = time;
		curTime =0;
		_deferredAction = action;
	}
	
	public void addTime(float time)
	{
		_time += time;
	}
	
	public void Now()
    {
        // Pushing the deadline forward keeps curTime above _time from being true again before the
        // Destroy takes effect.
        _time += 100;
		if(_deferredAction!=null) _deferredAction();
		Destroy(this);
	}

    public void Dell()
    {
        _time += 100;
        _deferredAction = null;
        Destroy(this);
    }
}
