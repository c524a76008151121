/*
 * Builds a horizontal row of score entries for the selected level when the component wakes. Awake
 * chooses between stored friend scores and the level's built-in score board, and showFriends or
 * showNPC then calls addAvatar repeatedly. addAvatar instantiates the prefab under the parent and
 * appends its LeaderBoard_Avatar to _avatars, and each caller fills in the last element of that
 * list. The player's own entry gets a yellow score and, when a player avatar exists, a generated
 * avatar object takes the place of the plain sprite.
 */
using UnityEngine;
using System.Collections.Generic;

public class LeaderBoard : MonoBehaviour {

    /// <summary>
    /// Horizontal gap in local units between neighbouring entries: the entry at index n is shifted
    /// by 150 * n, so the third entry sits 300 to the right of the prefab's position.
    /// </summary>
    private const float _distanceBetween = 150.0f;

    public GameObject ojParentAvatars;
    public GameObject prefabAvatar;

    /// <summary>
    /// Entries in creation order. Its Count also gives the slot index that sets the next entry's
    /// offset.
    /// </summary>
    private List<LeaderBoard_Avatar> _avatars = new List<LeaderBoard_Avatar>();

    /// <summary>
    /// Names for built-in score-board rows that are not the player's, picked by row and level
    /// number.
    /// </summary>
    private string[] _npcNames = new string[]
    {
        "Paul",
        "Marie",
        "John",
        "Andrew",
        "Emily",
        "Anna",
        "Tyler"
    };

    private void Awake()
    {
        // Friends are shown when storage holds more than one entry for this level, or exactly one
        // while the player has a nonzero high score; otherwise the built-in board is used. The
        // storage lookup takes num - 1.
        if ((LeaderboardStorage.Instance.getFirstUserOnLevel(GlobalDataKeeper.runtime.selectedLevel.num - 1).Count == 1
            && GlobalDataKeeper.runtime.selectedLevel.playerHighScore != 0)
            || LeaderboardStorage.Instance.getFirstUserOnLevel(GlobalDataKeeper.runtime.selectedLevel.num - 1).Count > 1)
        {
            showFriends();
        }
        else
        {
            showNPC();
        }
    }

    private void showNPC()
    {
        // Reads rows 0 to 4 of the level's score board, so that board needs at least five rows.
        for (int i = 0; i < 5; ++i)
        {
            addAvatar();
            LeaderBoard_Avatar avatar = _avatars[_avatars.Count - 1];
            avatar.score.text = GlobalDataKeeper.runtime.selectedLevel.scoreBoard[i].score.ToString();
            // A row whose name equals the player's name is shown as the player's own entry.
            if (GlobalDataKeeper.runtime.selectedLevel.scoreBoard[i].playerName == GlobalDataKeeper.runtime.playerName)
            {
                avatar.score.color = Color.yellow;

                if (WinMap.runtime.playerAvatar != null)
                {
                    avatar.picture.spriteName = "icon-user";
                    avatar.picture.MakePixelPerfect();

                    // The generated avatar is parented to the entry and placed where the picture
                    // sits. Its background is enabled and scaled like the picture, its inner image
                    // is shrunk to 90% so the background frames it, and the original picture is
                    // then hidden.
                    GameObject newAvatarPlayer = WinMap.runtime.createPlayerAvatarGO(avatar.transform, WinMap.runtime.playerAvatar);

					newAvatarPlayer.transform.FindChild("bg").gameObject.SetActive(true);

                    newAvatarPlayer.transform.localPosition = avatar.picture.transform.localPosition;
                    newAvatarPlayer.transform.localScale = Vector3.one;
					
					newAvatarPlayer.transform.FindChild("bg").transform.localScale = avatar.picture.transform.localScale;
					
					newAvatarPlayer.transform.FindChild("avatar").transform.localScale = avatar.picture.transform.localScale * 0.9f;
					
                    avatar.picture.gameObject.SetActive(false);
                }
                else
                {
                    avatar.picture.spriteName ="icon5";
                    avatar.picture.MakePixelPerfect();
                }
            }
            else
            {
                // The icon cycles through icon1 to icon4 and the name through the seven names,
                // both offset by the level number. For level 3, row 2: (2 + 3) % 4 = 1 gives
                // icon2, and 5 % 7 = 5 gives Anna.
                avatar.picture.spriteName = "icon" + (1 + (i + GlobalDataKeeper.runtime.selectedLevel.num) % 4);
                avatar.nameLabel.text = _npcNames[(i + GlobalDataKeeper.runtime.selectedLevel.num) % _npcNames.Length];
                avatar.nameLabel.color = Color.white;
                avatar.picture.MakePixelPerfect();
            }
        }
    }

    /// <summary>
    /// Merges the player's high score into the friends' scores in descending order, up to ten
    /// entries. Each slot takes the highest remaining friend, found by scanning the whole
    /// dictionary.
    /// </summary>
    private void showFriends()
    {
        // Works on a copy, so removing shown friends below leaves the stored scores untouched.
        Dictionary<UserInformation, int> friendScores = new Dictionary<UserInformation, int>(LeaderboardStorage.Instance.getFirstUserOnLevel(GlobalDataKeeper.runtime.selectedLevel.num - 1));

        int playerScore = GlobalDataKeeper.runtime.selectedLevel.playerHighScore;

        int index = 0;
        // Each pass adds one entry. The loop stops after ten entries or when no friends remain.
        for (; index < 10 && friendScores.Count > 0; ++index)
        {
            addAvatar();
            LeaderBoard_Avatar avatar = _avatars[_avatars.Count - 1];

            // max starts at 0 and only a strictly greater score replaces it. On ties the first
            // friend found in enumeration order is kept.
            int max = 0;
            UserInformation userInformation = new UserInformation();
            foreach (KeyValuePair<UserInformation, int> key in friendScores)
            {
                if (max < key.Value)
                {
                    max = key.Value;
                    userInformation = key.Key;
                }
            }

            // When the player beats the best remaining friend, the player takes this slot and that
            // friend stays for the next pass. With friends at 900 and 500 and the player at 700,
            // the slots read 900, the player, then 500.
            if (playerScore > max)
            {
                avatar.score.color = Color.yellow;
                avatar.score.text = playerScore.ToString();

                if (WinMap.runtime.playerAvatar != null)
                {
                    avatar.picture.spriteName = "icon-user";
                    avatar.picture.MakePixelPerfect();

                    GameObject newAvatarPlayer = WinMap.runtime.createPlayerAvatarGO(avatar.transform, WinMap.runtime.playerAvatar);

					newAvatarPlayer.transform.FindChild("bg").gameObject.SetActive(true);

                    newAvatarPlayer.transform.localPosition = avatar.picture.transform.localPosition;
                    newAvatarPlayer.transform.localScale = Vector3.one;
					
					newAvatarPlayer.transform.FindChild("bg").transform.localScale = avatar.picture.transform.localScale;
					
					newAvatarPlayer.transform.FindChild("avatar").transform.localScale = avatar.picture.transform.localScale * 0.9f;
					
                    avatar.picture.gameObject.SetActive(false);
                }

                // Marks the player as placed so no later pass or the tail step adds the player
                // again.
                playerScore = -1;
            }
            else
            {
                // Only the part of the name before the first space is shown. A name with no space
                // is shown whole.
                int spaceIndex = userInformation.name.IndexOf(' ');
                avatar.nameLabel.text = spaceIndex >= 0 ? userInformation.name.Remove(spaceIndex) : userInformation.name;
                avatar.nameLabel.color = Color.white;
                avatar.score.text = max.ToString();
                avatar.picture.color = Color.white;
                avatar.picture.spriteName = "icon-user";
                avatar.picture.MakePixelPerfect();

                GameObject newAvatarFriend = WinMap.runtime.createPlayerAvatarGO(avatar.transform, userInformation.avatar);

				newAvatarFriend.transform.FindChild("bg").gameObject.SetActive(true);

                newAvatarFriend.transform.localPosition = avatar.picture.transform.localPosition;
                newAvatarFriend.transform.localScale = Vector3.one;
				
				newAvatarFriend.transform.FindChild("bg").transform.localScale = avatar.picture.transform.localScale;
				
				newAvatarFriend.transform.FindChild("avatar").transform.localScale = avatar.picture.transform.localScale * 0.9f;

                avatar.picture.gameObject.SetActive(false);

                // Removing the shown friend lets the next pass find the next highest score.
                friendScores.Remove(userInformation);
            }
        }
        // The player is appended when not yet placed, with a positive score, and fewer than ten
        // slots used. With friends at 900 and 500 and the player at 300, the player fills the
        // third slot. A score of 0 gets no entry.
        if (playerScore > 0 && index != 10)
        {
            addAvatar();
            LeaderBoard_Avatar avatar = _avatars[_avatars.Count - 1];
            avatar.score.color = Color.yellow;
            avatar.score.text = playerScore.ToString();

            if (WinMap.runtime.playerAvatar != null)
            {
                avatar.picture.spriteName = "icon-user";
                avatar.picture.MakePixelPerfect();

                GameObject newAvatarPlayer = WinMap.runtime.createPlayerAvatarGO(avatar.transform, WinMap.runtime.playerAvatar);

				newAvatarPlayer.transform.FindChild("bg").gameObject.SetActive(true);

                newAvatarPlayer.transform.localPosition = avatar.picture.transform.localPosition;
                newAvatarPlayer.transform.localScale = Vector3.one;
				
				newAvatarPlayer.transform.FindChild("bg").transform.localScale = avatar.picture.transform.localScale;
				
				newAvatarPlayer.transform.FindChild("avatar").transform.localScale = avatar.picture.transform.localScale * 0.9f;
				
                avatar.picture.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Instantiates one entry, moves it under the parent while keeping the prefab's local position
    /// and scale, and shifts it right by 150 for each existing entry.
    /// </summary>
    private void addAvatar()
    {
        GameObject avatar = (GameObject)Instantiate(prefabAvatar, prefabAvatar.transform.localPosition, prefabAvatar.transform.localRotation);
        // Position and scale are saved before reparenting because assigning a parent keeps the
        // world transform, which would change the local values.
        Vector3 localPosition = new Vector3(avatar.transform.localPosition.x, avatar.transform.localPosition.y, avatar.transform.localPosition.z);
        Vector3 localScale = new Vector3(avatar.transform.localScale.x, avatar.transform.localScale.y, avatar.transform.localScale.z);
        avatar.transform.parent = ojParentAvatars.transform;
        avatar.transform.localPosition = localPosition;
        avatar.transform.localScale = localScale;
        avatar.transform.localPosition += new Vector3(_distanceBetween * _avatars.Count, 0, 0);

        // Callers read this element straight away, so the prefab must carry a LeaderBoard_Avatar.
        _avatars.Add(avatar.GetComponent<LeaderBoard_Avatar>());
    }
}
