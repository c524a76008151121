/*
 * Posts a JSON string to a fixed URL and reports the outcome asynchronously. The factory creates a
 * new game object carrying this component, whose coroutine waits for the request and then calls
 * either the success callback with the response text or the error callback, then removes the object.
 */
using System.Collections.Generic;
using System.Collections;
using System.Text;
using System;

using UnityEngine;
using Facebook.MiniJSON;

public class JSONControll : MonoBehaviour
{
    string url = "http://stats.example/stat.php";

    //================ Methods ========================
    public JSONControll() { }

    public static JSONControll creatJsonController()
    {
        GameObject objPoster = new GameObject();
        return objPoster.AddComponent<JSONControll>();
    }
	
	public void  POST(string Request,Action<string> parsingJson, Action errorCallback)
	{
		byte[] postData = Encoding.UTF8.GetBytes(Request.ToCharArray());
		Hashtable headers = new Hashtable();
		headers.Add("Content-Type", "application/json");
		
		var www = new WWW(url,postData, headers);
		StartCoroutine(WaitForRequestDeafult(www,parsingJson,errorCallback));

	}
  
    IEnumerator WaitForRequestDeafult(WWW www, Action<string> success, Action error)
    {
        // Yielding the WWW suspends the coroutine until the request finishes.
        yield return www;

        if (www.error == null)
        {
            success(www.text);
        }
        else
        {
            error();
        }
        Destroy(gameObject);
    }
}
