/*
 * A plain data holder for one player's avatar URL, score points and id.
 */
using UnityEngine;


namespace com.daltarix.madagascar.scores
{
    public class PlayerDescription
    {
        public string avatarUrl;
        public int    scorePoints;
        public string id;
    }
}
