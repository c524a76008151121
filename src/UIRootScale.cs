/*
 * Scales a UI hierarchy in Awake from a 768x1024 reference layout to the current screen and
 * publishes the factors in static fields. An object with no children is scaled itself. Otherwise
 * its direct children are scaled in size and position, and draggable panels instead get a resized
 * clip area and scaled children. isPopUp must be set before Awake to choose the smaller factor.
 */
using UnityEngine;

public class UIRootScale : MonoBehaviour {
    public static bool isPopUp;
    public static float scaleX;
    public static float scaleY;
    public static float originalScaleX;
    public static float originalScaleY;

    public static float aspectsRatio;
    public static float curAspect;

    void Awake () {
        // For example, 1536x2048 gives 2 and 2, and 640x1136 gives about 0.833 and 1.109.
        originalScaleX = scaleX = Screen.width / 768.0f;
        originalScaleY = scaleY = Screen.height / 1024.0f;

        float originalAspect = 0.75f;
        curAspect = (float)Screen.width / (float)Screen.height;
        // 0.75 equals 768/1024, so a value above 1 means a wider screen than the reference;
        // 640x1136 gives about 0.563/0.75 ≈ 0.75.
        aspectsRatio = curAspect/originalAspect;

        // Both axes share one factor to keep proportions: the average for normal roots (0.971 for
        // 640x1136) and the smaller value for pop-ups (0.833) so they fit on both axes.
        if(!isPopUp) scaleX = scaleY = (originalScaleX + originalScaleY) / 2.0f;
        else scaleX = scaleY = Mathf.Min(originalScaleX, originalScaleY);

        if(transform.childCount == 0) {
            transform.localScale = new Vector3(transform.localScale.x*scaleX, 
                transform.localScale.y*scaleY, transform.localScale.z);
            return;
        }

        UIPanel panel = GetComponent<UIPanel>();
        // A clipped panel keeps its clip center while its clip width and height grow with the
        // scale.
        if(panel != null && panel.clipping != UIDrawCall.Clipping.None) {
            panel.clipRange = new Vector4(panel.clipRange.x, panel.clipRange.y,
                panel.clipRange.z * scaleX, panel.clipRange.w * scaleY);
        }

        for(int i = 0; i < transform.childCount; ++i) {
            Transform child = transform.GetChild(i);
            if(child.GetComponent<UIDraggablePanel>() == null) {
                // Children tagged "DontScale" keep their size and position.
                if(child.tag != "DontScale") {
                    float zScale = child.transform.localScale.z;
                    // When a draggable panel lies deeper inside, the z scale becomes the new x
                    // scale, so that subtree scales evenly on x and z.
                    if(child.GetComponentInChildren<UIDraggablePanel>() != null) zScale = child.transform.localScale.x * scaleX;
                    child.transform.localScale = new Vector3(child.transform.localScale.x*scaleX, 
                                                             child.transform.localScale.y*scaleY, 
                                                             zScale);
                    child.transform.localPosition = new Vector3(child.transform.localPosition.x*scaleX, 
                                                                child.transform.localPosition.y*scaleY, 
                                                                child.transform.localPosition.z);
                }
            }else {
                // A draggable child is not scaled itself: its clip center is scaled, its clip size
                // is set to the full screen, and its direct children are scaled regardless of
                // tags.
                UIPanel childPanel = child.GetComponent<UIPanel>();
                childPanel.clipRange = new Vector4(childPanel.clipRange.x * scaleX, childPanel.clipRange.y * scaleY, 
                    Screen.width, Screen.height);       

                for(int j = 0; j < child.childCount; ++j) {
                    Transform innerChild = child.GetChild(j);
                    innerChild.transform.localScale = new Vector3(innerChild.transform.localScale.x * scaleX, 
                        innerChild.transform.localScale.y*scaleY, 
                        innerChild.transform.localScale.z);
                    innerChild.transform.localPosition = new Vector3(innerChild.transform.localPosition.x*scaleX, 
                        innerChild.transform.localPosition.y*scaleY, 
                        innerChild.transform.localPosition.z);
                }
            }
        }
    }
}
