/*
 * Fills the score bar in three equal thirds, each running from one star threshold to the next.
 * Thresholds 100, 200, 400 and score 300 give 0.33 + 0.33 + 0.165 = 0.825; the full bar is 0.99.
 */
using UnityEngine;

public class winGameBarScore : MonoBehaviour {
    public UISprite stars_progress;
    public UISprite score_progress;

    void Start() {
        score_progress.fillAmount = 0;

        stars_progress.fillAmount = 1f;
    }

    void Update() {
        float score_1 = GlobalDataKeeper.runtime.selectedLevel.staticInfo.stars[0].nedeedPoints;
        float score_2 = GlobalDataKeeper.runtime.selectedLevel.staticInfo.stars[1].nedeedPoints;
        float score_3 = GlobalDataKeeper.runtime.selectedLevel.staticInfo.stars[2].nedeedPoints;

        score_progress.fillAmount = 
            Mathf.Clamp01(GameController.score / score_1) * 0.33f +
            Mathf.Clamp01((GameController.score - score_1) / (score_2 - score_1)) * 0.33f +
            Mathf.Clamp01((GameController.score - score_2) / (score_3 - score_2)) * 0.33f;
    }
}
