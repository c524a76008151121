/*
 * Contract for saving a player's score and requesting the player's and friends' scores; request
 * results arrive through the two events, not return values.
 */
using UnityEngine;
using System.Collections.Generic;

namespace com.daltarix.madagascar.scores
{
    public interface IScoresManager
    {
        void savePlayerProgress(int score);
        void requestPlayerScore();
        void requestFriendsScores();

        event RequestPlayerScoresEventHandler onGetPlayerScore;
        event RequestFriendsScoresEventHandler onGetFriendsScores;
    }

    public delegate void RequestPlayerScoresEventHandler(int score);
    public delegate void RequestFriendsScoresEventHandler(List<PlayerDescription> scores);
}
