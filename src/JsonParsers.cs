/*
 * Turns a server reply into a map from user id to fifty per-level scores. Any text before the
 * first '[' is stripped, the rest is read as a JSON array of objects with id and data fields, and
 * each data list fills a zero-initialised array.
 */
using System.Collections.Generic;

using UnityEngine;
using System;
using Facebook.MiniJSON;

/// <summary>
/// Try to parse the received json
/// </summary>
public class JSONParsers
{
    //set score
    public static Dictionary<string, int[]> ParsingScore(string jsonString)
    {
        Dictionary<string, int[]> data = new Dictionary<string, int[]>();

        jsonString = FindJson(jsonString);

        List<object> allscoreJson =  Json.Deserialize(jsonString) as List<object>;
        int countuser = allscoreJson == null ? 0 : allscoreJson.Count;
		for(int i =0; i<countuser;i++)
		{
			int[] scoreArray = new int [50];
				
            var dict		= allscoreJson[i] as Dictionary<string, object>;
            var arr			= dict["data"] as List<object>;
			string id		= dict["id"].ToString();

			for(int t = 0; t<arr.Count;t++)
			{
				scoreArray[t] =	Convert.ToInt32(arr[t].ToString());
			}
				
			data.Add(id, scoreArray);
		}

        return data;
    }
	
    private static string FindJson (string StrWithJSON)
    {
        int i = 0;

        while (i < StrWithJSON.Length)
        {
            if (StrWithJSON[i] == '[')
            {
                break;
            }
            i++;
        }
        // If no '[' is found, i equals the length and the whole string is removed.
        return StrWithJSON.Remove(0, i);
    }
}
