/*
 * Exchanges level scores with a remote JSON endpoint for a signed-in player. downloadFriendsScore
 * posts a get request with the friends' ids and, on success, passes the parsed reply to
 * LeaderboardStorage. uploadMeScore posts a put request with the player's id and one high score
 * per level. Both public methods and both download callbacks return early when the player is not
 * signed in. The download paths end by calling tryDisabled(false) on saveController when isTurne
 * reports true.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class LeaderboardHandler : Singleton<LeaderboardHandler>
{

    private static List<UserInformation> _friends;

    // адрес сервера
    private string ServerURL = "http://stats.example/stat.php";


    private bool IsSuscessLoading;

    public event Action FriendScoreSuccessEvent;
    
    public void init()
    {
    }



    public void downloadFriendsScore()
    {
        if (!GlobalDataKeeper.runtime.isSignedIn)
            return;
        // Проверка на наличие друзей, необходимо для первого захода.
        if (AvatarsStorage.Instance.friends.Count < 1)
        {
            if (saveController.Instance.isTurne())
                saveController.Instance.tryDisabled(false);
            return;
        }

        // создание строки json-запроса
        string query = "{\"type\":\"get\",\"values\":[" + ReturnFriendsId() + "]}";

        //Отправление запроса

        JSONControll controller = JSONControll.creatJsonController();
        // On success the callback gets the reply text; on failure it gets no details.
        controller.POST(query, downloadFriendsSuccess, downloadFriendsFailed);
    }

    private void downloadFriendsSuccess(string answer)
    {
        if (!GlobalDataKeeper.runtime.isSignedIn)
            return;
        // The reply becomes a map from string keys to int arrays, handed to storage as a whole.
        Dictionary<string, int[]> mapUserAndScore = JSONParsers.ParsingScore(answer);

        LeaderboardStorage.Instance.updateScore(mapUserAndScore);

        if (saveController.Instance.isTurne())
            saveController.Instance.tryDisabled(false);
    }

    private void downloadFriendsFailed()
    {
        if (!GlobalDataKeeper.runtime.isSignedIn)
            return;
        if (saveController.Instance.isTurne())
            saveController.Instance.tryDisabled(false);
    }

    public void uploadMeScore()
    {
        if (!GlobalDataKeeper.runtime.isSignedIn)
            return;

        // Slot i holds the high score of the i-th level in the order the levels collection
        // enumerates.
        int[] levelsHighScore = new int[GlobalDataKeeper.runtime.levels.Count];
        int i = 0;
        foreach (LevelInfo info in GlobalDataKeeper.runtime.levels)
        {
            levelsHighScore[i] = info.playerHighScore;
            ++i;
        }

      // For three levels this builds, for example,
      // {"type":"put","values":{"id":"ID","data":[120,0,35]}}.
      string query = "{\"type\":\"put\",\"values\":{\"id\":\"" + AvatarsStorage.Instance.me.id + "\",\"data\":[" + ReturnStringFromArrayInt(levelsHighScore) + "]}}";

        JSONControll controller = JSONControll.creatJsonController();
        controller.POST(query, uploadMeSuccess, uploadMeFailed);
    }

    private void uploadMeSuccess(string answer)
    {
    }

    private void uploadMeFailed()
    {
    }


    /// <summary>
    /// Joins friend ids as quoted, comma-separated strings: ids a and b give "a","b". The last id
    /// is added after the loop so no trailing comma appears. This needs at least one friend, which
    /// downloadFriendsScore checks first.
    /// </summary>
    private string ReturnFriendsId()
    {
        string mySubString = string.Empty;
        for (int i = 0; i < AvatarsStorage.Instance.friends.Count - 1; ++i)
            mySubString += "\"" + AvatarsStorage.Instance.friends[i].id + "\",";

        mySubString += "\"" + AvatarsStorage.Instance.friends[AvatarsStorage.Instance.friends.Count - 1].id + "\"";
        return mySubString;
    }

    /// <summary>
    /// Joins integers the same way, so {3, 0, 7} gives 3,0,7. It needs a non-empty array.
    /// </summary>
    private string ReturnStringFromArrayInt(int[] array)
    {
        string mySubString = string.Empty;
        for (int i = 0; i < array.Length - 1; ++i)
            mySubString += array[i].ToString() + ',';

        mySubString += array[array.Length - 1].ToString();
        return mySubString;
    }
      

}
