/*
 * Keeps friends' per-level scores in memory and mirrors them in a binary file under the persistent
 * data path. A lazily created single instance loads the file into the map on request, replaces
 * both file and map when new scores arrive while signed in, and answers which users have a score
 * on a given level. The file holds a count, then for each user the id string followed by exactly
 * fifty integers.
 */
using System;
using System.Collections.Generic;
using System.IO;

using UnityEngine;

public class LeaderboardStorage
{
    //Default Path to save a files.
    private string _prefixPath = Application.persistentDataPath + "/FacebookInfo/";
    private static LeaderboardStorage _instance;

    //Sets score 
    Dictionary<string, int[]> _scores = new Dictionary<string, int[]>();

    public static LeaderboardStorage Instance
    {
        get
        {
            if (_instance == null)
                _instance = new LeaderboardStorage();

            return _instance;
        }

    }

    /// <summary>
    /// Download all files from Persistence.
    /// IO operation.
    /// </summary>
    public void downloadScoresOnFiles()
    {
        string filePathSystemScore = _prefixPath + "system.dat";
               
        // The folder is created only here, so updateScore can write its file only after this
        // method has run at least once.
        if (!Directory.Exists(Application.persistentDataPath + "/FacebookInfo"))
        {
            Directory.CreateDirectory(Application.persistentDataPath + "/FacebookInfo");
        }

        if (File.Exists(filePathSystemScore))
        {
            using FileStream  file = new FileStream(filePathSystemScore, FileMode.Open, FileAccess.Read);
            _scores = Deserialize(file);
            file.Close();
        }   
    }
    
    /// <summary>
    /// Update local score and update Score file in Persistence;
    /// </summary>
    public void updateScore(Dictionary<string,int[]> newscore)
    {
        // When not signed in, neither the file nor the in-memory scores change.
        if (!GlobalDataKeeper.runtime.isSignedIn)
            return;

        string filePathSystemScore = _prefixPath + "system.dat";

        if (File.Exists(filePathSystemScore))
        {
            File.Delete(filePathSystemScore);
        }

        FileStream file = new FileStream(filePathSystemScore, FileMode.Create, FileAccess.Write);
        Serialize(newscore, file);
        file.Close();

        // Copying the map keeps later additions or removals in the caller's dictionary out of the
        // cache; the score arrays themselves are shared.
        _scores = new Dictionary<string, int[]>(newscore);
    }

    public void clearScore() 
    {
        _scores.Clear();
    }

    public Dictionary<UserInformation, int> getFirstUserOnLevel(int numLevel)
    {
        Dictionary<UserInformation, int> bestUsers = new Dictionary<UserInformation, int>();

        foreach (var item in _scores)
        {
            // numLevel indexes the fifty-entry array directly, so it must be from 0 to 49; a zero
            // score is treated as no result and skipped.
            int scoreUser = item.Value[numLevel];

            if(scoreUser!=0)
            {
                UserInformation info = AvatarsStorage.Instance.friends.Find( (UserInformation ui) => { return ui.id == item.Key;});
				if (info != null)
					bestUsers.Add(info, scoreUser);
			}
        }

        return bestUsers;
    }

    #region serialization
    public void Serialize(Dictionary<string, int[]> dictionary, FileStream stream)
    {
        BinaryWriter writer = new BinaryWriter(stream);
        writer.Write(dictionary.Count);
        foreach (var pair in dictionary)
        {
            writer.Write(pair.Key);
            //Score information to write to file
            for (int i = 0; i < 50; i++)
            {
                writer.Write(pair.Value[i]);
            }
        }
        writer.Flush();
    }

    public Dictionary<string, int[]> Deserialize(FileStream stream)
    {
        BinaryReader reader = new BinaryReader(stream);
        int count = reader.ReadInt32();
        var dictionary = new Dictionary<string, int[]>(count);
        for (int n = 0; n < count; n++)
        {
            string key = reader.ReadString();
            int[] scoreArray = new int[50];

            for (int i = 0; i < 50; i++)
            {
                scoreArray[i] = reader.ReadInt32();
            }
            dictionary.Add(key, scoreArray);
        }

        return dictionary;
    }
    #endregion

}
