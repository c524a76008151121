/*
 * Fits the camera to the screen's height-to-width ratio: a 1080x1920 portrait screen (ratio 1.778)
 * gives a viewport about 0.941 tall and orthographic size 10.35.
 */
using UnityEngine;

public class scaleBubbleCameraController : MonoBehaviour {
    void Start() {
        float screenHeight = Screen.height;
        float screenWidth = Screen.width;
        float screenRatio = screenHeight / screenWidth;

        float ratio = screenRatio - 1.5f;

        Camera cam = GetComponent<Camera>();
        float rectRatio = 0.93f + ratio * 0.04f;
        cam.rect = new Rect(0, 0, 1f, rectRatio);

        cam.orthographicSize = 8.54f + ratio * 6.5f;
    }
}
