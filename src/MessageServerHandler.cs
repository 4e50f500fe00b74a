/*
 * Handles message and race-history requests. Callers start requests with the stored user key, and
 * callbacks parse LitJson replies and raise events. Deleting a message ignores the reply and
 * re-requests the whole list. Accepting a message ignores its reply too and reloads the clan
 * through the linked ClanServerHandler. The send methods pass no callback at all. getRaceData
 * routes each race type to its own callback, which feeds OffensiveRacesLoaded or
 * DefensiveRacesLoaded.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class MessageServerHandler : ServerBehaviour 
{
    public delegate void MessageServerEvent( Message msg );
    public delegate void MessageListServerEvent( List < Message > msgList );
    public delegate void RaceDataListServerEvent( List < RaceDataSummary > raceDataList );
    
    public const int RACE_DATA_OFFENSIVE_TYPE = 0;
    public const int RACE_DATA_DEFENSIVE_TYPE = 1;

    /// <summary>
    /// Must be assigned for acceptMessage to work, since its reply handler calls loadClan on it.
    /// </summary>
    public ClanServerHandler clanServerHandler;
    
    public event MessageServerEvent MessageLoaded;
    
    public event MessageListServerEvent MessageListLoaded;
    
    public event RaceDataListServerEvent OffensiveRacesLoaded;
    
    public event RaceDataListServerEvent DefensiveRacesLoaded;
    
    public void loadMessages()
    {
        sendServerRequest( string.Format( "msg/list/{0}", getUserKey() ), messageListHandler );
    }
    
    public void acceptMessage( long id )
    {
        sendServerRequest( string.Format( "msg/accept/{0}/{1}", getUserKey(), id ), clanMessageProcess );
    }
    
    public void deleteMessage( long id )
    {
        // The delete reply is ignored; messageListLoader reloads the list, so MessageListLoaded
        // later fires with the updated list.
        sendServerRequest( string.Format( "msg/delete/{0}/{1}", getUserKey(), id ), messageListLoader );
    }
    
    public void openMessage( Message msg )
    {
        // No request is made; the given message is handed straight to MessageLoaded listeners.
        if ( MessageLoaded != null )
            MessageLoaded( msg );
    }
    
    public void sendClanMessage( string text )
    {
        // The text is escaped before going into the path, and the request has no reply handler, so
        // the server's answer is discarded.
        text = escapeString( text );
        sendServerRequest( string.Format( "msg/send/clan/{0}/{1}", getUserKey(), text ) );
    }
    
    public void sendInviteMessage( string text, long userId )
    {
        text = escapeString( text );
        sendServerRequest( string.Format( "msg/send/invite/{0}/{1}/{2}", getUserKey(), text, userId ) );
    }
    
    public void sendRequestMessage( string text, long clanId )
    {
        text = escapeString( text );
        sendServerRequest( string.Format( "msg/send/request/{0}/{1}/{2}", getUserKey(), text, clanId ) );
    }
    
    public void getRaceData( int type )
    {
        // Only the two race-type constants map to a handler. Any other value logs a message and
        // sends nothing; for example, getRaceData(2) returns before any request is made.
        System.Action< WWW > handler = null;
        switch ( type )
        {
            case RACE_DATA_OFFENSIVE_TYPE:
            handler = offensiveRaceDataLoaded;
            break;
            case RACE_DATA_DEFENSIVE_TYPE:
            handler = defensiveRaceDataLoaded;
            break;
        }
        
        if ( handler == null )
        {
            Debug.Log( "Unknown race data type" );
            return;
        }
        
        sendServerRequest( string.Format( "msg/races/{0}/{1}", getUserKey(), type ), handler );
    }
    
    private void offensiveRaceDataLoaded( WWW www )
    {
        if ( OffensiveRacesLoaded != null )
            OffensiveRacesLoaded( LoadRaceData( www ) );
    }
    
    private void defensiveRaceDataLoaded( WWW www )
    {
        // A non-empty defensive reply also asks a UserServerHandler on the same GameObject, when
        // there is one, to fetch player data.
        if ( www.isDone && www.text != null && www.text != string.Empty )
        {
            UserServerHandler userServerHandler = GetComponent< UserServerHandler >();
            if ( userServerHandler != null )
                userServerHandler.GetPlayerData();
        }
    
        if ( DefensiveRacesLoaded != null )
            DefensiveRacesLoaded( LoadRaceData( www ) );
    }

    private List < RaceDataSummary > LoadRaceData( WWW www )
    {
        // Failed, unfinished or empty replies yield null, which both race events pass on
        // unchanged.
        if ( !www.isDone || www.error != null || www.text == null || www.text == string.Empty )
            return null;        
        
        return JsonMapper.ToObject< List < RaceDataSummary > >( www.text );
    }   
    
    private void messageListLoader( WWW www )
    {
        loadMessages();
    }
    
    private void clanMessageProcess( WWW www )
    {
        clanServerHandler.loadClan();
    }
    
    private void messageHandler( WWW www )
    {
        // Unfinished or empty replies return silently, so no event is raised.
        if ( !www.isDone || www.text == null || www.text == string.Empty )
            return;
        
        Message loadedMsg =  JsonMapper.ToObject< Message >( www.text );
        if ( MessageLoaded != null )
            MessageLoaded( loadedMsg );
    }
    
    private void messageListHandler( WWW www )
    {
        // As in messageHandler, an empty reply raises nothing; listeners only hear about lists
        // that were parsed.
        if ( !www.isDone || www.text == null || www.text == string.Empty )
            return;
        
        List < Message > loadedMsgList = JsonMapper.ToObject< List < Message > >( www.text );
        if ( MessageListLoaded != null )
            MessageListLoaded( loadedMsgList );
    }
}

[Serializable]
public class Message
{
    public int id;
    public int type;
    public int receiverId;
    public int senderId;
    public int clanId;
    public string playerName;
    public string playerGang;
    public int playerGangId;
    public string text;
    public string created;
    public int playerGangSymbol;
}
