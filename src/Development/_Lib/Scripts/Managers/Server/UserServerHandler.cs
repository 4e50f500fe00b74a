/*
 * Asks the server for user rankings, player data and influence through sendServerRequest, then
 * reports the parsed results to subscribers of three events. Each request sends a path, with
 * getUserKey() filled in for per-user calls, plus a callback that receives the WWW response. Each
 * callback drops empty responses, parses the body with LitJson, or as a float for influence, and
 * raises its event only when it has subscribers. The cash and respect setters reuse the
 * player-data callback, so the server's reply to them raises PlayerDataLoaded.
 */
using LitJson;
using UnityEngine;
using System.Net.Sockets;



public class UserServerHandler : ServerBehaviour
{
		//=========================================================
		// Handling for getting user's ranking name
		//=========================================================
	
    public delegate void RankingListEvent(ServerUserRanking [] list);
    private RankingListEvent rankingListLoaded;
    /// <summary>
    /// Explicit accessors wrap a private delegate so that the callbacks below can invoke it
    /// directly.
    /// </summary>
    public event RankingListEvent RankingListLoaded
    {
            add { rankingListLoaded += value; }
            remove { rankingListLoaded -= value; }
    }

    public delegate void PlayerDataEvent(PlayerData pd);
	  private PlayerDataEvent playerDataLoaded;
    public event PlayerDataEvent PlayerDataLoaded
    {
            add { playerDataLoaded += value; }
            remove { playerDataLoaded -= value; }
    }
		
	public delegate void PlayerInfluenceEvent(float value);
    private PlayerInfluenceEvent playerInfluenceLoaded;
    public event PlayerInfluenceEvent PlayerInfluenceLoaded
    {
            add { playerInfluenceLoaded += value; }
            remove { playerInfluenceLoaded -= value; }
    }
	
	private PlayerData pd;
		
		/// <summary>
		/// JsonMapper fills these fields by name, so they must match the keys in the server's
		/// ranking JSON.
		/// </summary>
		public class ServerUserRanking {
	        public string name;           // variable for user name
	        public int respect;           // variable for user respect
	        public string gangName;       // variable for clan name
	        public int gangSymbol;        // variable for clan icon 
		}
		
		public void GetRankingList()
		{
			sendServerRequest("users/rankings", gotRankingList);			
		}
		
		void gotRankingList(WWW www)
    	{
			// A missing or empty response is dropped without notifying subscribers.
			if(www == null || www.text == null || www.text == string.Empty)
			{
				return;
			}
			
			// A literal "null" body reaches subscribers as a null list, so they can tell that no
			// ranking was found.
			if(www.text == "null")
			{	//Could not find the ranking
				if(rankingListLoaded != null) {
					rankingListLoaded(null);
				}
				return;
			}
			
			ServerUserRanking [] x = JsonMapper.ToObject<ServerUserRanking []>(www.text);
			Debug.Log(x);
			if(rankingListLoaded != null) {
				rankingListLoaded(x);
			}
        }
		
		
		
		//=========================================================
		// Handling for setting/saving player's data
		//=========================================================
		
		public class PlayerData {
			/// <summary>
			/// Filled by name from the server's JSON for both the get and set requests.
			/// </summary>
			public int id;
			public string name;
			public string clanNotificationTs;
			public string msgNotificationTs;
			public string onlineTs;
			public string userKey;
			public string platform;
			public int league;
			public int respect;
			public int level;
			public int experience;
			public int cash;
		}

		public void GetPlayerData()
		{
			sendServerRequest(string.Format("users/get/{0}", getUserKey()), getPlayerData);			
		}
		
		public void SetPlayerCash(long value)
		{
			// The long value goes into the request path as text, and the reply is parsed as player
			// data.
			sendServerRequest(string.Format("users/setCash/{0}/{1}", getUserKey(), value), getPlayerData);			
		}
		
		public void SetPlayerRespect(long value)
		{
			sendServerRequest(string.Format("users/setRespect/{0}/{1}", getUserKey(), value), getPlayerData);			
		}
		
		//==== Function for getting user's Json data ===============

		void getPlayerData(WWW www)
    	{
			// When the request reports an error, it is logged and no event fires.
			if(www.error != null)
			{
				Debug.LogError(www.error);
				return;
			}
			
			if(www == null || www.text == null || www.text == string.Empty)
			{
				return;
			}
			
			PlayerData pd = JsonMapper.ToObject<PlayerData>(www.text); // parser object
			if(playerDataLoaded != null) {
				playerDataLoaded(pd);
			}
		}
	
		
		
		//===== Function for getting user's influence =======
		
		public void GetPlayerInfluence()
		{
			sendServerRequest(string.Format("users/influence/{0}", getUserKey()), getPlayerInfluence);			
		}
		
		void getPlayerInfluence(WWW www)
		{
			if(www == null || www.text == null || www.text == string.Empty)
			{
				return;
			}
			
			// The invariant culture reads "1.5" as 1.5 whatever the device locale. A non-numeric
			// body makes float.Parse throw a FormatException.
			var value = float.Parse(www.text, System.Globalization.CultureInfo.InvariantCulture); // influence parsing
			if(playerInfluenceLoaded != null) { // handling
				playerInfluenceLoaded(value);
			}
		}

}
