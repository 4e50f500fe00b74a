/*
 * Wraps the clan endpoints of the game server. Public methods build request paths from the stored
 * user key and escaped arguments, and private callbacks parse the LitJson replies and raise the
 * matching event. Create, edit, get, join, promote and kick replies all go through setClan, which
 * keeps currentClan as the shared copy of the player's clan and then raises ClanLoaded. Leaving
 * clears that copy. List, ranking and detail lookups pass their parsed results straight to
 * subscribers without touching it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class ClanServerHandler : ServerBehaviour 
{
    public delegate void ClanServerEvent( SrvClan clan );
    public delegate void ClanListServerEvent( List < SrvClan > clanList );
    public delegate void EmptyClanEvent();
    
    public static string [] GANG_ICON_LIST = new string [] { "insignia1", "insignia2" };

    public Material [] GangDecalMaterials;
    
    public SrvClan currentClan;
    
    public event ClanServerEvent ClanLoaded;
    
    public event ClanServerEvent ClanDetailsLoaded;
    
    public event ClanListServerEvent ClanListLoaded;
    
    public event ClanListServerEvent ClanRankingsLoaded;
    
    public event EmptyClanEvent LeaveClan;
    
    void Start()
    {
        // Fetches the player's clan as soon as the component starts, so currentClan is filled
        // without a caller asking for it.
        loadClan();
    }
    
    public void createClan( SrvClan c )
    {
        // The whole clan object travels inside the URL path as JSON, so it goes through
        // escapeString before being placed there.
        string json = JsonMapper.ToJson( c );
        json = escapeString( json );
        sendServerRequest( string.Format( "clan/create/{0}/{1}", getUserKey(), json ), setClan );
    }
    
    public void editClan( SrvClan c )
    {
        // Edits always target the current clan because the id is copied from currentClan, so this
        // needs a loaded clan and throws if currentClan is null.
        c.id = currentClan.id;
        
        string json = JsonMapper.ToJson( c );
        json = escapeString( json );
        sendServerRequest( string.Format( "clan/edit/{0}/{1}", getUserKey(), json ), setClan );
    }
    
    public void loadClan()
    {
        sendServerRequest( string.Format( "clan/get/{0}", getUserKey() ), setClan );
    }
    
    public void leaveClan()
    {
        sendServerRequest( string.Format( "clan/leave/{0}", getUserKey() ), leftClan );
    }
    
    public void listClans( string name, int currentRespect )
    {
        // Only the free-text name needs escaping; the respect value is an int formatted straight
        // into the path.
        sendServerRequest( string.Format( "clan/list/{0}/{1}", escapeString( name ), currentRespect ), clanListProcess );
    }
    
    public void listClanRankings()
    {
        sendServerRequest( "clan/rankings", clanRankingsProcess );
    }
    
    public void getClanInfo( int id )
    {
        sendServerRequest( string.Format( "clan/details/{0}", id ), clanInfoLoad );
    }
    
    public void joinClan( int id )
    {
        sendServerRequest( string.Format( "clan/join/{0}/{1}", getUserKey(), id ), setClan );
    }
    
    public void setRank( int memberId, int rank )
    {
        sendServerRequest( string.Format( "clan/promote/{0}/{1}/{2}", getUserKey(), memberId, rank ), setClan );
    }
    
    public void kickMember( int memberId )
    {
        sendServerRequest( string.Format( "clan/kick/{0}/{1}", getUserKey(), memberId ), setClan );
    }
    
    private void clanListProcess( WWW www )
    {   
        // An empty or literal "null" body still raises ClanListLoaded, with null, so listeners are
        // notified even when no clans came back.
        if ( www.text == string.Empty || www.text == "null" )
        {
            if ( ClanListLoaded != null )
                ClanListLoaded(null);
            return;
        }
        
        List < SrvClan > clanList = JsonMapper.ToObject< List < SrvClan > >( www.text );
        if ( ClanListLoaded != null )
            ClanListLoaded( clanList );
    }
    
    private void clanRankingsProcess( WWW www )
    {   
        if ( www.text == string.Empty || www.text == "null" )
        {
            if ( ClanRankingsLoaded != null )
                ClanRankingsLoaded(null);
            return;
        }
        
        List < SrvClan > clanList = JsonMapper.ToObject< List < SrvClan > >( www.text );
        if ( ClanRankingsLoaded != null )
            ClanRankingsLoaded( clanList );
    }
    
    private void setClan( WWW www )
    {   
        // On a transport error currentClan keeps its previous value, yet ClanLoaded below still
        // fires with that old value.
        if ( www.error != null )
        {
            Debug.LogError( www.error );
        }
        else if ( !www.isDone || www.text == null || www.text == string.Empty || www.text == "null" )
        {
            // An empty or "null" reply means the player has no clan: the copy is cleared and
            // LeaveClan fires, followed by ClanLoaded(null).
            currentClan = null;
            if ( LeaveClan != null )
                LeaveClan();
            
            if ( www.error != null )
                Debug.LogError( www.error );
        }
        else
            currentClan = JsonMapper.ToObject< SrvClan >( www.text );
        
        // Reached from every branch, so each reply handled here raises ClanLoaded exactly once.
        if ( ClanLoaded != null )
            ClanLoaded( currentClan );
    }
    
    private void leftClan( WWW www )
    {
        // The reply is not inspected, so the local clan is cleared even if the request failed.
        // ClanLoaded(null) then fires before LeaveClan, the reverse of the order in setClan.
        currentClan = null;
        if ( ClanLoaded != null )
            ClanLoaded( currentClan );
        
        if ( LeaveClan != null )
            LeaveClan();
    }
    
    private void clanInfoLoad( WWW www )
    {
        Debug.Log( www.text );
        
        SrvClan info;
        
        // Detail lookups never change currentClan; a missing clan reaches subscribers as null.
        if ( www.text == null || www.text == string.Empty || www.text == "null" )
            info = null;
        else 
            info = JsonMapper.ToObject< SrvClan >( www.text );
        
        if ( ClanDetailsLoaded != null )
            ClanDetailsLoaded( info );
    }
}

[Serializable]
public class SrvClan 
{
    public const int ANYONE_CAN_JOIN = 0;
    public const int INVITE_ONLY = 1;
    
    public int id;
    public int type;
    public int symbolId;
    public string name;
    public string description;
    
    public int totalRespect;
    
    public int requiredRespect;
    
    public int memberCount;
    
    public int userAccess;
    
    public List < ClanMember > members;
    
    public SrvClan()
    {
    }
}

[Serializable]
public class ClanMember
{
    public int id;
    public int userId;
    
    public string name;
    public int clanId;
    
    public int access;
    public int rank;
    
    public int rankChange;
    public string rankChangeTs;
    
    public int level;
    
    public int nitroDonated;
    public int nitroRecieved;
    
    public int respect;
}
