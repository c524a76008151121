/*
 * Scales uniformly by the larger of the screen's ratios to 768 by 1024.
 */
using UnityEngine;

public class ScaleSplash : MonoBehaviour
{
    private void Awake()
    {
        float wFactor = Screen.width / 768f;
        float hFactor = Screen.height / 1024f;
        
        transform.localScale = Vector3.one * Mathf.Max(wFactor, hFactor);
    }
}
