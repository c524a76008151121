/*
 * Holds the picture sprite and the two labels of one leaderboard entry for the board to fill in.
 */
using UnityEngine;

public class LeaderBoard_Avatar : MonoBehaviour
{
    public UISprite picture;
    public UILabel score;
    public UILabel nameLabel;
}
