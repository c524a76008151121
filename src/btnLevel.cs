/*
 * Sets a level button's state from its GameObject name and the saved progress, and sets its number
 * label.
 */
using UnityEngine;

public class btnLevel : MonoBehaviour {
    [SerializeField]
    public BaseButton btn;

    [SerializeField]
    private UILabel lable;

    [SerializeField]
    private UISprite star;

    public FriendsAvatarInLevelPack friendsAvatars;

    [HideInInspector]
    public int lvlNum = -1;

    public void CheckLevelStatus() {
        // Characters after the first seven of the name must parse as the level number. Levels past
        // levelToPlay are disabled, and the others show a stars sprite from the 1-based levels
        // list.
        lvlNum = int.Parse(name.Remove(0, 7));
        if (lvlNum > GlobalDataKeeper.runtime.levelToPlay.num) {
            btn.enabled = false;
            lable.gameObject.SetActive(false);
            star.gameObject.SetActive(false);
        }
        else {
            star.spriteName = "stars" + GlobalDataKeeper.runtime.levels[lvlNum - 1].gainedStars;
        }
    }

    public void SetLable(string str) {
		// Drops one leading zero: "07" becomes "7".
		if( str[0] == '0') {
			str = str.Remove( 0, 1);
		}
        lable.text = str;
    }
}
