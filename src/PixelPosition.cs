/*
 * Pins the object's vertical world position to a band above the screen bottom whose pixel height
 * depends on screen height, while keeping its x and z.
 */
using UnityEngine;

public class PixelPosition : MonoBehaviour
{

    private float heightAdModule;

    #region Main methods
    private void Start()
    {
        {
            float currentHeight = Screen.height;
            // For example, a 900-pixel-tall screen falls in the second band and gets 75 pixels.
            if (currentHeight < 800)
            {
                heightAdModule = 50;
            }
            else if (currentHeight < 960)
            {
                heightAdModule = 75;
            }
            else if (currentHeight < 1480)
            {
                heightAdModule = 100;
            }
            else
            {
                heightAdModule = 150;
            }
        }
    }

    //POSITION
    private void Update()
    {
        transform.position = new Vector3(transform.position.x, UICamera.mainCamera.ScreenToWorldPoint(new Vector3(Screen.height, heightAdModule)).y, transform.position.z);
    }

    #endregion
}
