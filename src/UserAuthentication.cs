/*
 * Checks the stored user key with the server on start. When the server answers "false" and
 * autoCreate is set, it registers a new user and saves the returned key for getUserKey. A
 * successful check or creation sets the shared isAuthenticated flag. The name window opens when
 * the server reports the user as unnamed or a user has just been created.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class UserAuthentication : ServerBehaviour 
{
    public delegate void UserEvent();

    public bool autoCreate = true;

    [HideInInspector]
    public bool newUserCreated = false;

    public event UserEvent UserCreated;

    void Start () 
    {
        check();
    }
    
    private void userAuthenticationCheck( WWW www )
    {
        Debug.Log( "Authentication -> \n" + www.text );
        
        // Both replies count as authenticated, and "unnamed" also opens the name window when one
        // exists.
        if ( www.text == "true" || www.text == "unnamed" )
        {
            isAuthenticated = true;
            
            if ( SetNameWindow.Singleton != null && www.text == "unnamed" )
                SetNameWindow.Show();
        }
        else if ( www.text == "false" )
        {
            if ( !autoCreate )
                return;
            
            // Set before the reply arrives, so it stays true even if creation then fails.
            newUserCreated = true;
            sendServerRequest( string.Format( "users/create/{0}", Application.platform.ToString() ), userCreation );
        }
        else
        {
            Debug.LogError( "Unknown response " + www.text );
        }
    }

    private void userCreation( WWW www )
    {
        Debug.Log( "User Creation -> \n" + ( www.text != string.Empty ? "key received" : string.Empty ) );
        
        // An empty reply is ignored: no key is stored, isAuthenticated is unchanged and
        // UserCreated does not fire.
        if ( www.text != string.Empty ) 
        {
            ObscuredPrefs.SetString("ServerUserKey", www.text);
            isAuthenticated = true;
            
            if ( SetNameWindow.Singleton != null )
                SetNameWindow.Show();            
            
            if ( UserCreated != null )
                UserCreated();
        }
    }
    
    public void check()
    {   
        sendServerRequest( string.Format( "users/verify/{0}/{1}", Application.platform.ToString(), getUserKey() ), userAuthenticationCheck );
    }
    
    public void create()
    {
        sendServerRequest( string.Format( "users/create/{0}", Application.platform.ToString() ), userCreation );     
    }
    
    public void create( int respect, int cash )
    {
        sendServerRequest( string.Format( "users/create/{0}/{1}/{2}", Application.platform.ToString(), respect, cash ), userCreation );        
    }
    
    public void setUserName( string name )
    {
        sendServerRequest( string.Format( "users/name/{0}/{1}", getUserKey(), escapeString( name ) ) ); 
    }
}
