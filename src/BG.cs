/*
 * Picks a background texture by the selected level's number, then each frame scales this object to
 * the width and height of the parent camera's view.
 */
using UnityEngine;

public class BG : MonoBehaviour {
    public Texture2D bg_cave;
    public Texture2D bg_forest;
    public Texture2D bg_ice;
    public Texture2D bg_water;
    public Texture2D bg_mystical;

	// Use this for initialization
	void Awake () {
        // Levels 1–10 use forest, 11–20 cave, 21–30 ice, 31–40 water and 41–50 mystical. Any other
        // number keeps the material's current texture.
        if (GlobalDataKeeper.runtime.selectedLevel.num >= 1 && GlobalDataKeeper.runtime.selectedLevel.num <= 10)
        {
            renderer.material.mainTexture = bg_forest;
        }
        else if (GlobalDataKeeper.runtime.selectedLevel.num >= 11 && GlobalDataKeeper.runtime.selectedLevel.num <= 20)
        {
            renderer.material.mainTexture = bg_cave;
        }
        else if (GlobalDataKeeper.runtime.selectedLevel.num >= 21 && GlobalDataKeeper.runtime.selectedLevel.num <= 30)
        {
            renderer.material.mainTexture = bg_ice;
        }
        else if (GlobalDataKeeper.runtime.selectedLevel.num >= 31 && GlobalDataKeeper.runtime.selectedLevel.num <= 40)
        {
            renderer.material.mainTexture = bg_water;
        }
        else if (GlobalDataKeeper.runtime.selectedLevel.num >= 41 && GlobalDataKeeper.runtime.selectedLevel.num <= 50)
        {
            renderer.material.mainTexture = bg_mystical;
        }
	}
	
	// Update is called once per frame
	void Update () {

        // Both view corners are taken two units in front of the parent camera. Their difference is
        // the visible world width and height at that depth.
        Vector3 pos1 = transform.parent.camera.ViewportToWorldPoint(new Vector3(0, 1, 2));
        Vector3 pos2 = transform.parent.camera.ViewportToWorldPoint(new Vector3(1, 0, 2));

        Vector3 scale = Vector3.one;
        // With an orthographic size of 5 and an aspect of 1.6, the scale becomes (16, 10, 1).
        scale.x = (pos2 - pos1).x;
        scale.y = (pos1 - pos2).y;
        transform.localScale = scale;
	
	}
}
