using UnityEngine;

public class scaleBubbleCameraController : MonoBehaviour {
    void Start() {
        float screenW = Screen.height;
        float screenH = Screen.width;
        float screenRatio = (float)screenW / (float)screenH;

        float ratio = screenRatio - 1.5f;

        Camera cam = GetComponent<Camera>();
        float rectRatio = 0.93f + ratio * 0.04f;
        cam.rect = new Rect(0, 0, 1f, rectRatio);

        float orthSize = 8.54f + ratio * 6.5f;
        cam.orthographicSize = orthSize;
    }
}
