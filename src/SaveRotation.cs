/*
 * Reapplies the world rotation recorded at Awake every frame, cancelling inherited rotation.
 */
using UnityEngine;

public class SaveRotation : MonoBehaviour
{
    public Quaternion targetRotation;
    private void Awake()
    {
        targetRotation = transform.rotation;
    }
    void Update()
    {
       transform.rotation = targetRotation; 
    }
}
