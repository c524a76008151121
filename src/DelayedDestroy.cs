/*
 * Destroys its game object once the time accumulated since Awake reaches the delay field.
 */
using UnityEngine;

public class DelayedDestroy : MonoBehaviour
{
    public float delay;
    private float _delay;
    void Awake()
    {
        _delay = 0;
    }
	
	void Update ()
	{
        _delay += Time.deltaTime;

        if (_delay >= delay)
        {
            Destroy(gameObject);
        }
	}
}
