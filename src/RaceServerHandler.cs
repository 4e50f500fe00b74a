/*
 * Sends recorded races to the server and fetches races to run against, raising RaceDataLoaded or
 * RaceResultLoaded with parsed ServerRaceData or an error flag. Recording takes two steps: the add
 * reply carries an id, which is then used to request that race's result. A literal "null" reply
 * substitutes GameManager.DefaultRaceData. A parsed result is held back until Time.timeScale
 * returns to 1.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class RaceServerHandler : ServerBehaviour 
{
    public delegate void RaceDataEvent( ServerRaceData data, bool error = false );
    
    public bool loadRaceResultOnAdd = true;
    
    public event RaceDataEvent RaceDataLoaded;
    
    public event RaceDataEvent RaceResultLoaded;
    
    public int randomResultCount = 10;
    
    /// <summary>
    /// Kept by the single-argument RecordRace so that a failed add can still hand the package to
    /// ServerReplicator.
    /// </summary>
    private ServerRaceDataPackage previewRacePackage;
    public void RecordRace( ServerRaceDataPackage racePackage )
    {
        previewRacePackage = racePackage;
        sendServerRequest( string.Format( "raceData/add/{0}/{1}", getUserKey(), escapeString( JsonMapper.ToJson( racePackage ) ) ), raceDataAdded );
    }
    
    /// <summary>
    /// Uses the caller's handler instead of raceDataAdded, so no result lookup follows and
    /// previewRacePackage is left untouched.
    /// </summary>
    public void RecordRace( ServerRaceDataPackage racePackage, System.Action < WWW > responseHandler )
    {
        sendServerRequest( string.Format( "raceData/add/{0}/{1}", getUserKey(), escapeString( JsonMapper.ToJson( racePackage ) ) ), responseHandler );
    }
    
    public void GetRandomResult()
    {
        sendServerRequest( string.Format( "raceData/best/{0}/{1}", getUserKey(), randomResultCount ), gotRaceData );     
    }
    
    public void GetMatchResult()
    {
        sendServerRequest( string.Format( "raceData/match/{0}", getUserKey() ), gotRaceData );     
    }
    
    private void raceDataAdded( WWW www )
    {
        // When this flag is off, both stages of the add chain stop here and no event fires.
        if ( !loadRaceResultOnAdd )
            return;
        
        if ( www.error != null )
        {
            RaceResultLoaded( null, true );

            Debug.LogError( www.error );            
            
            ServerReplicator.SetRaceData( previewRacePackage );
            
            return;
        }
        
        if ( www == null || www.text == null || www.text == string.Empty )
            return;
        
        if ( www.text == "null" )
        {
            RaceResultLoaded( GameManager.DefaultRaceData );
            return;
        }
        
        // The add reply must be a plain integer id; for example, a body of "42" leads to a request
        // for raceData/result/42.
        sendServerRequest( string.Format( "raceData/result/{0}", int.Parse( www.text ) ), gotRaceResult );
    }
    
    private void gotRaceResult( WWW www )
    {
        if ( !loadRaceResultOnAdd )
            return;
        
        if ( www.error != null )
        {
            RaceResultLoaded( null, true );

            Debug.LogError( www.error );

            return;
        }
        
        if ( www == null || www.text == null || www.text == string.Empty )
            return;
        
        if ( www.text == "null" )
        {
            // Flags the game as running on default data before handing that data to listeners.
            GameManager.Singleton.usingDefaultData = true;
            RaceResultLoaded( GameManager.DefaultRaceData ); 
            return;
        }
        
        ServerRaceData data = JsonMapper.ToObject<ServerRaceData>( www.text );
        
        StartCoroutine( waitForNormalTime( data ) );
    }
    
    private IEnumerator waitForNormalTime( ServerRaceData rd )
    {
        // Checked once per frame, so the result is raised only after the time scale is exactly 1
        // again.
        while ( Time.timeScale != 1.0f )
            yield return null;
        
        RaceResultLoaded( rd );
        
        yield return null;
    }
    
    private void gotRaceData( WWW www )
    {
        if ( www.error != null )
        {
            RaceDataLoaded( null, true );
            
            Debug.LogError( www.error );
            
            return;
        }
        
        if ( www == null || www.text == null || www.text == string.Empty )
            return;     
        
        if ( www.text == "null" )
        {
            GameManager.Singleton.usingDefaultData = true;
            RaceDataLoaded( GameManager.DefaultRaceData );                 
            return;
        }
        
        ServerRaceData data = JsonMapper.ToObject<ServerRaceData>( www.text );
        // Re-serializes the parsed object just for logging.
        Debug.Log( JsonMapper.ToJson( data ) );
        
        RaceDataLoaded( data );
    }
}
