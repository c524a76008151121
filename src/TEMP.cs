/*
 * Creates a text label at the viewport position of each child object, named after that child, then
 * sets every GUIText in the scene to the static showtext flag, which starts false.
 */
using UnityEngine;
using System.Linq;

public class TEMP : MonoBehaviour
{

	public GameObject textPrefab;
    static bool showtext = false;
    // Use this for initialization
    void Start()
    {
        foreach (Transform element in this.transform)
        {
            var go = Instantiate(textPrefab) as GameObject;
            // WorldToViewportPoint gives 0..1 screen coordinates, which is the space GUIText
            // positions use.
            go.transform.position = Camera.main.WorldToViewportPoint(element.position);
            go.guiText.text = element.gameObject.name;

        }

        FindObjectsOfType(typeof(GUIText)).ToList().ForEach(a=>(a as GUIText).enabled = showtext);
    }

    // Update is called once per frame
    void Update()
    {

    }
}
