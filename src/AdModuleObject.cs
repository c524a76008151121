/*
 * Ties the native ad's visibility to this component's lifetime: the ad is shown on Awake and
 * hidden on destroy.
 */
using UnityEngine;

public class AdModuleObject : MonoBehaviour {

	// Use this for initialization
	void Awake () {
        AdController.Show();
    }

    void OnDestroy()
    {
        AdController.Hide();
    }
}
