/*
 * Provides a lazily created, persistent helper object for network calls that need a coroutine host
 * or the social SDK. Profile pictures are fetched by URL in a coroutine and passed to a callback,
 * with null on error. Scores are posted and read through the Graph API, and each call reports
 * through its callback.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Prime31;

public class FacebookUtilities : MonoBehaviour
{
    private static FacebookUtilities _instance = null; 
    /// <summary>
    /// First access creates a GameObject that is kept across scene loads, so coroutines started
    /// here survive scene changes.
    /// </summary>
    public static FacebookUtilities instance
    {
        get
        {
            if(_instance == null)
            {
                var go = new GameObject();
                go.name = "FacebookUtilities";
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<FacebookUtilities>();
            }
            return _instance;
        }
    }
    
    public void fetchProfileImageForUserId(string userId, Action<Texture2D> completionHandler)
    {
        var pictureUrl = "http://graph.facebook.com/" + userId + "/picture?type=large";
        StartCoroutine(fetchImageAtUrl(pictureUrl, completionHandler));
    }
    
    /// <summary>
    /// The callback gets exactly one call per fetch, with null on any download error, so callers
    /// can treat null as failure.
    /// </summary>
    private IEnumerator fetchImageAtUrl(string url, Action<Texture2D> completionHandler)
    {
        var www = new WWW(url);
        yield return www;
        
        if(!string.IsNullOrEmpty(www.error))
        {
            Debug.Log("Error attempting to load profile image: " + www.error);
            
            if(completionHandler != null)
                completionHandler(null);
        }
        else
        {
            if(completionHandler != null)
                completionHandler(www.texture);
        }
    }
    
    /// <summary>
    /// Reports false on an error and otherwise true only when the response text reads true in any
    /// letter case.
    /// </summary>
    public void postScore(int score, Action<bool> completionHandler)
    {
        var parameters = new Dictionary<string,string>();
        
        parameters.Add("score", score.ToString());
        var path = FB.UserId + "/scores";

        FB.API(path, Facebook.HttpMethod.POST,result => {
            if(completionHandler != null)
            {
                if(!string.IsNullOrEmpty(result.Error))
                {
                    completionHandler(false);
                }
                else
                {
                    completionHandler(result.Text.ToLower() == "true" ? true : false);
                }  
            }
        },parameters);
    }
    
    /// <summary>
    /// Passes either the error text with null data, or null with the raw response text, never both.
    /// </summary>
    public void getScores(string userId, Action<string,string> onComplete)
    {
        var path = userId + "/scores";

        FB.API(path, Facebook.HttpMethod.GET, result => {
            if(onComplete != null)
            {
                if(!string.IsNullOrEmpty(result.Error))
                {
                    onComplete(result.Error, null);
                }
                else
                {
                    onComplete(null, result.Text);
                }
            }
        });
    }
}
