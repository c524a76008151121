/*
 * On Amazon devices the whole object is destroyed; elsewhere only this component is removed.
 */
using UnityEngine;




public class disablerNoAmazon : MonoBehaviour {
	
	// Use this for initialization
	void Awake () {

        AmazonChecker amazonChecker = AmazonChecker.getInstance();

        if (amazonChecker.isAmazon()) {
            Destroy(gameObject);
        }
        else {
            Destroy(this);
        }
	}
}
