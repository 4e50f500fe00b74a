/*
 * Coroutines that make one HTTP request through Unity's WWW and pass the response text to a
 * callback. getData sends a plain GET, and the postData overloads add headers, raw bytes with
 * headers, or a form. Each calls back once: with string.Empty when the URL is null or empty and no
 * request is made, with the body on success, and on failure with null from getData or with the
 * literal "error" from postData, which also logs the error.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WebApiHelper
{
    public delegate void WWWCallback(string json);
    
    public static IEnumerator getData(WWWCallback calc, string url)
    {
        if (url != null && url.Length > 0)
        {
            WWW www = new WWW(url);
            yield return www;
            while (!www.isDone) yield return null;
            // Success means the error string is null or empty.
            if (string.IsNullOrEmpty(www.error))
            {
                calc(www.text);
            }
            else
            {
                // Here null, rather than postData's "error", marks a failed request.
                calc(null);
            }
            www.Dispose();
            www = null;
            // Frees assets no longer referenced after the request is disposed.
            Resources.UnloadUnusedAssets();
        }
        else
        {
            calc(string.Empty);
        }
    }

    public static IEnumerator postData(WWWCallback calc, string url, Dictionary<string, string> headers)
    {
        if (url != null && url.Length > 0)
        {
            // Passes null as the body, so only the headers are added to this request.
            WWW www = new WWW(url, null, headers);
            yield return www;
            while (!www.isDone) yield return null;

            if (string.IsNullOrEmpty(www.error))
            {
                calc(www.text);
            }
            else
            {
                Debug.LogError("server error:" + www.error);
                // A response body that is literally "error" cannot be told apart from this failure
                // marker.
                calc("error");
            }
            www.Dispose();
            www = null;
            Resources.UnloadUnusedAssets();
        }
        else
        {
            // string.Empty tells the caller that no request was made.
            calc(string.Empty);
        }
    }

    public static IEnumerator postData(WWWCallback calc, string url, byte[] data, Dictionary<string, string> headers)
    {
        if (url != null && url.Length > 0)
        {
            WWW www = new WWW(url, data, headers);
            yield return www;
            while (!www.isDone) yield return null;

            if (string.IsNullOrEmpty(www.error))
            {
                calc(www.text);
            }
            else
            {
                Debug.LogError("server error:" + www.error);
                calc("error");
            }
            www.Dispose();
            www = null;
            Resources.UnloadUnusedAssets();
        }
        else
        {
            calc(string.Empty);
        }
    }

    public static IEnumerator postData(WWWCallback calc, string url, WWWForm form)
    {
        if (url != null && url.Length > 0)
        {
            WWW www = new WWW(url, form);
            yield return www;
            while (!www.isDone) yield return null;

            if (string.IsNullOrEmpty(www.error))
            {
                calc(www.text);
            }
            else
            {
                Debug.LogError("server error:" + www.error);
                calc("error");
            }
            www.Dispose();
            www = null;
            Resources.UnloadUnusedAssets();
        }
        else
        {
            calc(string.Empty);
        }
    }

}
