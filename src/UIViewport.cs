/*
 * Each frame, the camera on this object takes the screen rectangle between two markers, as seen by
 * a source camera, and scales its orthographic size to that rectangle's height.
 */
using UnityEngine;

/// <summary>
/// Extends the UI system by allowing to use Viewport camera to display NGUI panels.
/// Attach this to a camera that has another camera as the 'sourceCamera'. The rectangle utilized by this camera
/// will become the viewport rectangle of the other camera. Use 'topLeft' and 'bottomRight' game objects to define
/// what rectangle will the camera occupy on the screen.
/// </summary>

[RequireComponent(typeof(Camera))]
[AddComponentMenu("NGUI/UI/Viewport Camera")]
[ExecuteInEditMode]
public class UIViewport : MonoBehaviour
{
	public Camera sourceCamera;
	public Transform topLeft;
	public Transform bottomRight;
	public float fullSize = 1.0f;

	Camera mCam;

	// Use this for initialization
	void Start ()
	{
		mCam = camera;
		if (sourceCamera == null)
			sourceCamera = Camera.main;
	}

	// Update the viewport rectangle
	void LateUpdate ()
	{
		if (topLeft != null && bottomRight != null)
		{
			Vector3 tl = sourceCamera.WorldToScreenPoint(topLeft.position);
			Vector3 br = sourceCamera.WorldToScreenPoint(bottomRight.position);
			// Screen coordinates start at the bottom left, so the bottom-right marker gives the
			// rectangle's y. On a 1000x500 screen with tl at (100,400) and br at (600,100), the
			// rect is (0.1, 0.2, 0.5, 0.6).
			Rect rect = new Rect(tl.x / Screen.width, br.y / Screen.height, (br.x - tl.x) / Screen.width, (tl.y - br.y) / Screen.height);
			// In that example, with fullSize 1, the size is 0.6.
			float size = fullSize * rect.height;

			if (rect != mCam.rect) mCam.rect = rect;
			if (mCam.orthographicSize != size) mCam.orthographicSize = size;
		}
	}
}
