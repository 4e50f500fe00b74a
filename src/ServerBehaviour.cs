/*
 * Base class for the server handlers. It turns a request path into an HTTP GET through Unity's
 * WWW, waits for the reply in a coroutine and passes the finished WWW to a callback. The base
 * address comes from serverType and the user key from obscured prefs. isAuthenticated is one
 * static flag shared by every subclass. Requests from an inactive GameObject are dropped, and a
 * timed-out request never reaches its callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class ServerBehaviour : MonoBehaviour
{
    public enum ServerType
    {
        Production,
        Development,
        Localhost,
    }
    
    /// <summary>
    /// Static, so a value set through one handler is seen by all of them.
    /// </summary>
    public static bool isAuthenticated = false;
    
    public bool logQueries = false;
    
    public float timeout = 10.0f;
    public string production = "http://gameservice.example:20000/unitywspub/";
    public string development = "http://gameservice.example:20000/unityws/";
    public string localhost = "http://localhost:8080/unityws/";
    
    public ServerType serverType = ServerType.Development;

    /// <summary>
    /// Any value not listed falls back to the development address.
    /// </summary>
    private string getServerAddress()
    {
        switch ( serverType )
        {
            case ServerType.Development:
                return development;
            case ServerType.Localhost:
                return localhost;
            case ServerType.Production:
                return production;
            default:
                return development;
        }
    }
    
    private IEnumerator sendServerRequestCoroutine( string request, Action< WWW > responseHandler )
    {
        if ( logQueries )
            Debug.Log( getServerAddress() + request );
        
        WWW www = new WWW( getServerAddress() + request );
        
        // The timer adds up Time.deltaTime, which Time.timeScale scales, so a paused game does not
        // advance it.
        float time = 0;
        while ( !www.isDone )
        {
            time += Time.deltaTime;
            
            if ( time > timeout )
            {
                Debug.Log( "Timeout sending request to server. Request: '" + request + "'" );
                // Gives up without calling the handler, so callers get no response at all rather
                // than an error.
                yield break;
            }
            yield return null;
        }
        
        if ( responseHandler != null )
            responseHandler( www );
    }
    
    /// <summary>
    /// Same as sendServerRequestCoroutine, except that request is a full URL and no base address is
    /// put in front of it.
    /// </summary>
    private IEnumerator sendServerRequestCoroutineExternal( string request, Action< WWW > responseHandler )
    {
        if ( logQueries )
            Debug.Log( request );
        
        WWW www = new WWW( request );
        
        float time = 0;
        while ( !www.isDone )
        {
            time += Time.deltaTime;
            
            if ( time > timeout )
            {
                Debug.Log( "Timeout sending request to server. Request: '" + request + "'" );
                yield break;
            }
            yield return null;
        }
        
        if ( responseHandler != null )
            responseHandler( www );
    }

    public string escapeString( string str )
    {
        // Backslashes and spaces become slashes and the string is URL-escaped. Every "%2f" is then
        // rewritten to "%20", so a slash the escaper encodes as %2f reaches the server as an
        // encoded space rather than a path separator.
        str = str.Replace( @"\", "/" );
        str = str.Replace( " ", "/" );
        str = WWW.EscapeURL( str );
        str = str.Replace( "%2f", "%20" );
        
        return str;
    }
    
    public void sendServerRequest( string request, Action< WWW > responseHandler )
    {
        // Coroutines cannot start on an inactive object, so the request is skipped silently and
        // the handler is never called.
        if ( gameObject.activeInHierarchy )
            StartCoroutine( sendServerRequestCoroutine( request, responseHandler ) );
    }
    
    public void sendServerRequest( string request )
    {
        if ( gameObject.activeInHierarchy )
            StartCoroutine( sendServerRequestCoroutine( request, null ) );
    }
    
    public void sendServerRequestExternal( string request, Action< WWW > responseHandler )
    {
        if ( gameObject.activeInHierarchy )
            StartCoroutine( sendServerRequestCoroutineExternal( request, responseHandler ) );
    }
    
    public void sendServerRequestExternal( string request )
    {
        if ( gameObject.activeInHierarchy )
            StartCoroutine( sendServerRequestCoroutineExternal( request, null ) );
    }

    public string getUserKey()
    {   
        // Returns the key that UserAuthentication stores under ServerUserKey, or "new" when that
        // key is missing or empty.
        if ( ObscuredPrefs.GetString( "ServerUserKey" ) != null  && ObscuredPrefs.GetString( "ServerUserKey" ) != string.Empty )
            return ObscuredPrefs.GetString( "ServerUserKey" );
        
        return "new";
    }
}
