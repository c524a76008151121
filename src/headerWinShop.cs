/*
 * Shows the selected level number as two digit sprites, tens then units, each made pixel-perfect
 * and then halved in scale.
 */
using UnityEngine;

public class headerWinShop : MonoBehaviour {
    public UISprite firstDigit;
    public UISprite secondDigit;
    public UISprite label;

    void Start() {
        int level = GlobalDataKeeper.runtime.selectedLevel.num;
        firstDigit.spriteName = (level / 10).ToString();
        firstDigit.MakePixelPerfect();
        firstDigit.transform.localScale /= 2;
        secondDigit.spriteName = (level % 10).ToString();
        secondDigit.MakePixelPerfect();
        secondDigit.transform.localScale /= 2;

        // A single-digit level such as 7 gives "0" and "7": the zero is hidden, the second digit
        // moves 25 left and the label 30 right.
        if (firstDigit.spriteName == "0") {
            firstDigit.enabled = false;

            secondDigit.enabled = true;
            secondDigit.transform.localPosition -= new Vector3(25, 0, 0);
            label.transform.localPosition += new Vector3(30, 0, 0);
        } else {
            firstDigit.enabled = true;
            secondDigit.enabled = true;
        }
    }
}
