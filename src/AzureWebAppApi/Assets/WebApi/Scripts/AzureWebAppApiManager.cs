/*
 * Wraps the game server's HTTP endpoints for a Unity scene: leaderboards, player-versus-player
 * race lookups, user accounts, race and car records, resource updates and a config upload. Awake
 * builds one base address from the serialized environment and base URL, then publishes the
 * component through the static Singleton, so callers reach it as AzureWebAppApiManager.Singleton
 * once the scene has woken. Each request method appends its own path to that shared address and
 * starts a WebApiHelper coroutine on this MonoBehaviour. That coroutine hands the raw response
 * text to a lambda. Every method except UploadConfig then applies the same three-way test to that
 * text and reports back through a callback whose second argument is an error string, empty when no
 * error text came back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

public class AzureWebAppApiManager : MonoBehaviour
{
	/// <summary>
	/// Picks which suffix selectEnvironment appends to apiBaseUrl. All three suffix fields
	/// currently hold the same "/api/", so the choice only changes the address if those fields are
	/// changed.
	/// </summary>
	public enum Environment{
		Staging,
		Test,
		Production
	}
	/// <summary>
	/// Public, so Unity serializes it and Awake reads the inspector value. A newly added component
	/// defaults to Staging, the first enum member.
	/// </summary>
	public Environment environment;

	/// <summary>
	/// Gates the verbose traces in the callbacks. It is private and not serialized, so it stays
	/// false unless code changes it. The error-branch logs and the two logs in
	/// LeaderboardPlayerPosition ignore it.
	/// </summary>
	private bool debugEnabled = false;
	/// <summary>
	/// Serialized, so an inspector value replaces this initializer before Awake combines it with an
	/// environment suffix.
	/// </summary>
	[SerializeField] private string apiBaseUrl = "https://gameapi.example";
	private string apiBaseUrlStaging = "/api/";
	private string apiBaseUrlTest = "/api/";
	private string apiBaseUrlProduction = "/api/";

	/// <summary>
	/// The address every endpoint path is appended to. Awake overwrites this initializer whenever
	/// selectEnvironment matches a case; for example, a base B with Production gives B followed by
	/// "/api/".
	/// </summary>
	private string apiCurrentUrl = "https://gameapi.example/api/";

	#region Singleton

	/// <summary>
	/// Runs selectEnvironment before exposing the instance, so a caller that finds Singleton set
	/// sees the final apiCurrentUrl. Each Awake overwrites Singleton, so with several instances the
	/// last one to wake is the one used.
	/// </summary>
	private void Awake()
	{
		selectEnvironment();
		AzureWebAppApiManager.Singleton = this;
	}

	/// <summary>
	/// Plain concatenation with no slash handling. The base must not end in a slash; the suffix
	/// supplies both slashes, so endpoint paths such as "leaderboard/" can be appended directly. An
	/// enum value outside the three cases leaves apiCurrentUrl unchanged.
	/// </summary>
	void selectEnvironment(){
		switch (environment) {
		case Environment.Staging:
			apiCurrentUrl = apiBaseUrl + apiBaseUrlStaging;
			break;
		case Environment.Test:
			apiCurrentUrl = apiBaseUrl + apiBaseUrlTest;
			break;
		case Environment.Production:
			apiCurrentUrl = apiBaseUrl + apiBaseUrlProduction;
			break;
		}
	}

	/// <summary>
	/// Static auto-property that is set only in Awake. It is null until the first instance wakes,
	/// so a request made earlier through it, for example from another component's Awake, has no
	/// instance to call.
	/// </summary>
	public static AzureWebAppApiManager Singleton 
	{
		get;
		private set;
	}
	#endregion

	#region WebAppApi
        
        /// <summary>
        /// GETs the whole leaderboard. Text that is non-empty and free of "error" is deserialized
        /// and passed with an empty error. Text containing "error" gives an empty list plus the raw
        /// text as the error. Empty text gives an empty list and an empty error. The fallback
        /// branches never pass null, so the caller must check the error string, not the list count,
        /// to tell a failure from an empty board.
        /// </summary>
        public void Leaderboard(Action<List<WALeaderboardDisplayData>, string> callback)
        {
            string currentUrl = apiCurrentUrl + "leaderboard/";

            StartCoroutine(WebApiHelper.getData(jsonData =>
            {
                // The "error" test is an ordinal, case-sensitive substring match. A valid payload
                // that contains that word anywhere, such as inside a player name, falls into the
                // error branch instead.
                if (!string.IsNullOrEmpty(jsonData) && !jsonData.Contains("error"))
                {
                    // Deserialization runs before the callback. Malformed JSON throws out of this
                    // lambda, and then the callback is never called.
                    List<WALeaderboardDisplayData> dataList = JsonConvert.DeserializeObject<List<WALeaderboardDisplayData>>(jsonData);
                    callback(dataList, string.Empty);
                    if (debugEnabled)
                        Debug.LogError("Leaderoard: " + dataList);
                }
                else if (jsonData.Contains("error"))
                {
                    Debug.LogError("Leader board url error");
                    callback(new List<WALeaderboardDisplayData>(), jsonData);
                }
                else
                {
                    callback(new List<WALeaderboardDisplayData>(), string.Empty);
                    if (debugEnabled)
                        Debug.LogError("Leaderoard: " + jsonData);
                }
            }, currentUrl));
        }

        /// <summary>
        /// Same three-way handling as Leaderboard. The id is appended after "mypos/" with no
        /// separator or encoding, so an id of 42 requests the path "leaderboard/mypos/42". The
        /// reply is read as a list of entries, unlike LeaderboardPlayerPosition, which reads a
        /// single one.
        /// </summary>
        public void LeaderboardMyPostion(string id, Action<List<WALeaderboardDisplayData>, string> callback)
        {
            string currentUrl = apiCurrentUrl + "leaderboard/mypos/" + id;

            StartCoroutine(WebApiHelper.getData(jsonData =>
            {
                if (!string.IsNullOrEmpty(jsonData) && !jsonData.Contains("error"))
                {
                    if (debugEnabled)
                        Debug.LogError("LeaderboardMyPostion: " + jsonData);
                    List<WALeaderboardDisplayData> dataList = JsonConvert.DeserializeObject<List<WALeaderboardDisplayData>>(jsonData);
                    callback(dataList, string.Empty);
                    if (debugEnabled)
                        Debug.LogError("LeaderboardMyPostion: " + dataList);
                }
                else if (jsonData.Contains("error"))
                {
                    // Logged whether or not debugEnabled is set; the id is included to identify
                    // the failing request.
                    Debug.LogError("Leader board MY POSITION url error Player id is "+ id);
                    callback(new List<WALeaderboardDisplayData>(), jsonData);
                }
                else
                {
                    callback(new List<WALeaderboardDisplayData>(), string.Empty);
                    if (debugEnabled)
                        Debug.LogError("LeaderboardMyPostion: " + jsonData);
                }
            }, currentUrl));
        }

        /// <summary>
        /// Reads a single entry for the given id instead of a list. The fallback branches pass a
        /// new default WALeaderboardDisplayData rather than null.
        /// </summary>
        public void LeaderboardPlayerPosition(string id, Action<WALeaderboardDisplayData, string> callback)
        {
            string currentUrl = apiCurrentUrl + "leaderboard/playerpos/" + id;
            // This log and the raw-response log inside the lambda are not gated by debugEnabled,
            // so every call writes the URL and the response text to the console.
            Debug.Log("Current url is "+ currentUrl);
            StartCoroutine(WebApiHelper.getData(jsonData =>
            {
                Debug.Log("*****************json data is" + jsonData);
                if (!string.IsNullOrEmpty(jsonData) && !jsonData.Contains("error"))
                {
                    WALeaderboardDisplayData ld = JsonConvert.DeserializeObject<WALeaderboardDisplayData>(jsonData);
                    callback(ld, string.Empty);
                    if (debugEnabled)
                        Debug.LogError("LeaderboardPlayerPosition: " + ld);
                    if (debugEnabled)
                        Debug.LogError("LeaderboardPlayerPosition: " + jsonData);
                }
                else if (jsonData.Contains("error"))
                {
                    Debug.LogError("Leader board PLAYER POSITION url error player id is "+ id );
                    callback(new WALeaderboardDisplayData(), jsonData);
                }
                else
                {
                    callback(new WALeaderboardDisplayData(), string.Empty);
                    if (debugEnabled)
                        Debug.LogError("LeaderboardPlayerPosition: " + jsonData);
                }
            }, currentUrl));
        }

        /// <summary>
        /// POSTs through the dictionary overload of postData. The whole id list is serialized to
        /// one JSON array string stored under the key "param", for example ["a","b"]. An empty list
        /// still sends "[]".
        /// </summary>
        public void LeaderboardFacebook(List<string> facebookIds, Action<List<WALeaderboardDisplayData>, string> callback)
        {
            string currentUrl = apiCurrentUrl + "leaderboard/fb/";
			Dictionary<string, string> param = new Dictionary<string, string>();
			param.Add("param", JsonConvert.SerializeObject(facebookIds));

            StartCoroutine(WebApiHelper.postData(jsonData =>
            {
                if (!string.IsNullOrEmpty(jsonData) && !jsonData.Contains("error"))
                {
                    List<WALeaderboardDisplayData> dataList = JsonConvert.DeserializeObject<List<WALeaderboardDisplayData>>(jsonData);
                    callback(dataList, string.Empty);
                    if (debugEnabled)
                        Debug.LogError("LeaderboardFacebook: " + dataList);
                    if (debugEnabled)
                        Debug.LogError("LeaderboardFacebook: " + jsonData);
                }
                else if (jsonData.Contains("error"))
                {
                    Debug.LogError("Leader board  FACEBOOK url error");
                    callback(new List<WALeaderboardDisplayData>(), jsonData);
                }
                else
                {
                    callback(new List<WALeaderboardDisplayData>(), string.Empty);
                    if (debugEnabled)
                        Debug.LogError("LeaderboardFacebook: " + jsonData);
                }
            }, currentUrl, param));
        }

        /// <summary>
        /// Uses the same "param" dictionary shape as LeaderboardFacebook, with the search
        /// parameters serialized as one JSON object string. The reply is read as a list of
        /// WAPvpData.
        /// </summary>
        public void Pvp(WARaceDataSearchParams searchParams, Action<List<WAPvpData>, string> callback)
        {
            if (debugEnabled)
                Debug.Log("WARaceDataSearchParams " +JsonConvert.SerializeObject(searchParams));

            string currentUrl = apiCurrentUrl + "racedata/pvp/";
			Dictionary<string, string> param = new Dictionary<string, string>();
			param.Add("param", JsonConvert.SerializeObject(searchParams));

            StartCoroutine(WebApiHelper.postData(jsonData =>
            {
                if (!string.IsNullOrEmpty(jsonData) && !jsonData.Contains("error"))
                {
                    List<WAPvpData> dataList = JsonConvert.DeserializeObject<List<WAPvpData>>(jsonData);
                    callback(dataList, string.Empty);
                    if (debugEnabled)
                        Debug.LogError("Pvp: " + dataList);
                    if (debugEnabled)
                        Debug.LogError("Pvp: " + jsonData);
                }
                else if (jsonData.Contains("error"))
                {
                    Debug.LogError("PVP url error");
                    callback(new List<WAPvpData>(), jsonData);
                }
                else
                {
                    callback(new List<WAPvpData>(), string.Empty);
                    if (debugEnabled)
                        Debug.LogError("Pvp: " + jsonData);
                }
            }, currentUrl, param));
        }

		/// <summary>
		/// Unlike the "param" form posts, this sends the serialized userDetails as a raw UTF-8
		/// body. It uses the byte-array overload of postData together with a one-entry dictionary
		/// that maps Content-Type to "text/json". The reply is read as one WAPlayerData.
		/// </summary>
		public void Authenticate(WAUserAuthDetails userDetails, Action<WAPlayerData, string> callback)
        {
			
            string currentUrl = apiCurrentUrl + "user/auth/";
			Dictionary<string, string> param = new Dictionary<string, string>();
			param.Add("Content-Type", "text/json");

			string postString = JsonConvert.SerializeObject(userDetails);
			// The byte count can exceed the character count when the JSON holds non-ASCII text,
			// since UTF-8 uses several bytes for such characters.
			byte[] postData = System.Text.Encoding.UTF8.GetBytes(postString);
            StartCoroutine(WebApiHelper.postData(jsonData =>
            {
                if (!string.IsNullOrEmpty(jsonData) && !jsonData.Contains("error"))
                {
                    WAPlayerData data = JsonConvert.DeserializeObject<WAPlayerData>(jsonData);
                    callback(data, string.Empty);
                    if (debugEnabled)
                        Debug.LogError("Authenticate: " + data);
                    if (debugEnabled)
                        Debug.LogError("Authenticate: " + jsonData);
                }
                else if (jsonData.Contains("error"))
                {
                    Debug.LogError("AUTHENTICATE url error");
                    callback(new WAPlayerData(), jsonData);
                }
                else
                {
                    callback(new WAPlayerData(), string.Empty);
                    if (debugEnabled)
                        Debug.LogError("Authenticate: " + jsonData);
                }
			}, currentUrl, postData, param));
        }

		/// <summary>
		/// Links to facebook.
		/// </summary>
		/// <param name="userDetails">User details with credentials.</param>
		/// <param name="callback">Callback with data and error description if any error.</param>

		public void LinkToFacebook(WAUserAuthDetails userDetails, Action<WAPlayerData, string> callback)
		{
			// Same body and Content-Type handling as Authenticate, posted to "user/fblink/"
			// instead. The reply is read as a WAPlayerData.
			string currentUrl = apiCurrentUrl + "user/fblink/";
			Dictionary<string, string> param = new Dictionary<string, string>();
			param.Add("Content-Type", "text/json");

			string postString = JsonConvert.SerializeObject(userDetails);
			byte[] postData = System.Text.Encoding.UTF8.GetBytes(postString);
			StartCoroutine(WebApiHelper.postData(jsonData =>
				{
					if (!string.IsNullOrEmpty(jsonData) && !jsonData.Contains("error"))
					{
						WAPlayerData data = JsonConvert.DeserializeObject<WAPlayerData>(jsonData);
						callback(data, string.Empty);
						if (debugEnabled)
							Debug.LogError("LinkToFacebook: " + data);
						if (debugEnabled)
							Debug.LogError("LinkToFacebook: " + jsonData);
					}
					else if (jsonData.Contains("error"))
					{
						Debug.LogError("LINK TO FACEBOOK url error");
						callback(new WAPlayerData(), jsonData);
					}
					else
					{
						callback(new WAPlayerData(), string.Empty);
						if (debugEnabled)
							Debug.LogError("LinkToFacebook: " + jsonData);
					}
				}, currentUrl, postData, param));
		}

        /// <summary>
        /// A GET that carries the id only in the path. The reply is deserialized as a WAPlayerData.
        /// </summary>
        public void BlockUser(string id, Action<WAPlayerData, string> callback)
        {
            string currentUrl = apiCurrentUrl + "user/block/" + id;

            StartCoroutine(WebApiHelper.getData(jsonData =>
            {
                if (!string.IsNullOrEmpty(jsonData) && !jsonData.Contains("error"))
                {
                    WAPlayerData data = JsonConvert.DeserializeObject<WAPlayerData>(jsonData);
                    callback(data, string.Empty);
                    if (debugEnabled)
                        Debug.LogError("BlockUser: " + jsonData);
                    if (debugEnabled)
                        Debug.LogError("BlockUser: " + data);
                }
                else if (jsonData.Contains("error"))
                {
                    Debug.LogError("BLOCK USER url error Player id is "+ id);
                    callback(new WAPlayerData(), jsonData);
                }
                else
                {
                    callback(new WAPlayerData(), string.Empty);
                    if (debugEnabled)
                        Debug.LogError("BlockUser: " + jsonData);
                }
            }, currentUrl));
        }

        /// <summary>
        /// Posts the whole player object as a JSON body to "user/". UpdatePlayer uses the same
        /// path, header and encoding, so the two calls send identical requests for the same object.
        /// </summary>
        public void AddPlayerData(WAPlayerData playerdata, Action<WAPlayerData, string> callback)
        {
			string currentUrl = apiCurrentUrl + "user/";
			Dictionary<string, string> param = new Dictionary<string, string>();
			param.Add("Content-Type", "text/json");

			string postString = JsonConvert.SerializeObject(playerdata);
			byte[] postData = System.Text.Encoding.UTF8.GetBytes(postString);
			StartCoroutine(WebApiHelper.postData(jsonData =>
				{
					if (!string.IsNullOrEmpty(jsonData) && !jsonData.Contains("error"))
					{
						WAPlayerData data = JsonConvert.DeserializeObject<WAPlayerData>(jsonData);
						callback(data, string.Empty);
						if (debugEnabled)
							Debug.LogError("AddPlayerData: " + data);
						if (debugEnabled)
							Debug.LogError("AddPlayerData: " + jsonData);
					}
					else if (jsonData.Contains("error"))
					{
						Debug.LogError("ADDPLAYER DATA url error");
						callback(new WAPlayerData(), jsonData);
					}
					else
					{
						callback(new WAPlayerData(), string.Empty);
						if (debugEnabled)
							Debug.LogError("AddPlayerData: " + jsonData);
					}
				}, currentUrl, postData, param));
        }

		/// <summary>
		/// Posts one record to "leaderboard/", the same path that Leaderboard reads with GET. The
		/// reply is deserialized back into the type that was sent.
		/// </summary>
		public void AddLeaderboardData(WALeaderboardData leaderboardData, Action<WALeaderboardData, string> callback)
        {
			string currentUrl = apiCurrentUrl + "leaderboard/";
			Dictionary<string, string> param = new Dictionary<string, string>();
			param.Add("Content-Type", "text/json");

			string postString = JsonConvert.SerializeObject(leaderboardData);
			byte[] postData = System.Text.Encoding.UTF8.GetBytes(postString);
			StartCoroutine(WebApiHelper.postData(jsonData =>
				{
					if (!string.IsNullOrEmpty(jsonData) && !jsonData.Contains("error"))
					{
						WALeaderboardData data = JsonConvert.DeserializeObject<WALeaderboardData>(jsonData);
						callback(data, string.Empty);
						if (debugEnabled)
							Debug.LogError("AddLeaderboardData: " + data);
						if (debugEnabled)
							Debug.LogError("AddLeaderboardData: " + jsonData);
					}
					else if (jsonData.Contains("error"))
					{
						Debug.LogError("ADD LEADERBOARD DATA  url error");
						callback(new WALeaderboardData(), jsonData);
					}
					else
					{
						callback(new WALeaderboardData(), string.Empty);
						if (debugEnabled)
							Debug.LogError("AddLeaderboardData: " + jsonData);
					}
				}, currentUrl, postData, param));
        }

        /// <summary>
        /// Posts one race record as a raw JSON body to "racedata/". The reply comes back through
        /// the callback as a WARaceRecordData, or as a new default one on the fallback branches.
        /// </summary>
        public void AddRaceData(WARaceRecordData raceData, Action<WARaceRecordData, string> callback)
        {
			string currentUrl = apiCurrentUrl + "racedata/";
			Dictionary<string, string> param = new Dictionary<string, string>();
			param.Add("Content-Type", "text/json");

			string postString = JsonConvert.SerializeObject(raceData);
			byte[] postData = System.Text.Encoding.UTF8.GetBytes(postString);
			StartCoroutine(WebApiHelper.postData(jsonData =>
				{
					if (!string.IsNullOrEmpty(jsonData) && !jsonData.Contains("error"))
					{
						WARaceRecordData data = JsonConvert.DeserializeObject<WARaceRecordData>(jsonData);
						callback(data, string.Empty);
						if (debugEnabled)
							Debug.LogError("AddRaceData: " + data);
						if (debugEnabled)
							Debug.LogError("AddRaceData: " + jsonData);
					}
					else if (jsonData.Contains("error"))
					{
						Debug.LogError("ADD RACE DATA url error");
						callback(new WARaceRecordData(), jsonData);
					}
					else
					{
						callback(new WARaceRecordData(), string.Empty);
						if (debugEnabled)
							Debug.LogError("AddRaceData: " + jsonData);
					}
				}, currentUrl, postData, param));
        }

        /// <summary>
        /// Posts one car record as a raw JSON body to "cardata/". The reply is deserialized into
        /// the same type, or replaced by a new default instance on the fallback branches.
        /// </summary>
        public void AddCarData(WAPlayerBestCarData carData, Action<WAPlayerBestCarData, string> callback)
        {
			string currentUrl = apiCurrentUrl + "cardata/";
			Dictionary<string, string> param = new Dictionary<string, string>();
			param.Add("Content-Type", "text/json");

			string postString = JsonConvert.SerializeObject(carData);
			byte[] postData = System.Text.Encoding.UTF8.GetBytes(postString);
			StartCoroutine(WebApiHelper.postData(jsonData =>
				{
					if (!string.IsNullOrEmpty(jsonData) && !jsonData.Contains("error"))
					{
						WAPlayerBestCarData data = JsonConvert.DeserializeObject<WAPlayerBestCarData>(jsonData);
						callback(data, string.Empty);
						if (debugEnabled)
							Debug.LogError("AddCarData: " + data);
						if (debugEnabled)
							Debug.LogError("AddCarData: " + jsonData);
					}
					else if (jsonData.Contains("error"))
					{
						Debug.LogError("CAR DATA url error");
						callback(new WAPlayerBestCarData(), jsonData);
					}
					else
					{
						callback(new WAPlayerBestCarData(), string.Empty);
						if (debugEnabled)
							Debug.LogError("AddCarData: " + jsonData);
					}
				}, currentUrl, postData, param));
        }
        /// <summary>
        /// Sends the same request as AddPlayerData: the same "user/" path, Content-Type entry and
        /// serialized body.
        /// </summary>
        public void UpdatePlayer(WAPlayerData pd, Action<WAPlayerData, string> callback)
        {

			string currentUrl = apiCurrentUrl + "user/";
			Dictionary<string, string> param = new Dictionary<string, string>();
			param.Add("Content-Type", "text/json");

			string postString = JsonConvert.SerializeObject(pd);
			byte[] postData = System.Text.Encoding.UTF8.GetBytes(postString);
			StartCoroutine(WebApiHelper.postData(jsonData =>
            {
                if (!string.IsNullOrEmpty(jsonData) && !jsonData.Contains("error"))
                {
                    WAPlayerData data = JsonConvert.DeserializeObject<WAPlayerData>(jsonData);
                    callback(data, string.Empty);
                    if (debugEnabled)
                        Debug.LogError("UpdatePlayer: " + data);
                    if (debugEnabled)
                        Debug.LogError("UpdatePlayer: " + jsonData);
                }
                else if (jsonData.Contains("error"))
                {
                    Debug.LogError("UPDATE PLAYER DATA url error");
                    callback(new WAPlayerData(), jsonData);
                }
                else
                {
                    callback(new WAPlayerData(), string.Empty);
                    if (debugEnabled)
                        Debug.LogError("UpdatePlayer: " + jsonData);
				}
			}, currentUrl, postData, param));
        }

		/// <summary>
		/// Posts the update info as a raw JSON body to "user/updateResource/" and expects the reply
		/// text to be a bare integer.
		/// </summary>
		public void UpdateResourceData(WAResourceUpdateInfo rdata, Action<int, string> callback)
        {
			string currentUrl = apiCurrentUrl + "user/updateResource/";
			Dictionary<string, string> param = new Dictionary<string, string>();
			param.Add("Content-Type", "text/json");

			string postString = JsonConvert.SerializeObject(rdata);
			byte[] postData = System.Text.Encoding.UTF8.GetBytes(postString);
			StartCoroutine(WebApiHelper.postData(jsonData =>
				{
					if (!string.IsNullOrEmpty(jsonData) && !jsonData.Contains("error"))
					{
						// int.Parse turns text like "150" into 150. It throws FormatException on a
						// quoted or object value and OverflowException beyond Int32 range, and in
						// both cases the callback is not reached. The fallback branches report 0,
						// which the caller can tell apart from a real 0 only by the error string.
						int data = int.Parse(jsonData);
						callback(data, string.Empty);
						if (debugEnabled)
							Debug.LogError("UpdateResourceData: " + data);
						if (debugEnabled)
							Debug.LogError("UpdateResourceData: " + jsonData);
					}
					else if (jsonData.Contains("error"))
					{
						Debug.LogError("UPDATA RESOURCE DATA url error");
						callback(0, jsonData);
					}
					else
					{
						callback(0, string.Empty);
						if (debugEnabled)
							Debug.LogError("UpdateResourceData: " + jsonData);
					}
				}, currentUrl, postData, param));
        }

        /// <summary>
        /// Uploads the asset's bytes as a multipart form file field named "config.xml" with MIME
        /// type text/xml. There is no caller callback: the three branches only log, and only when
        /// debugEnabled is set, so a failed upload is silent by default. xmlConfig must not be
        /// null, because its bytes are read before the request starts.
        /// </summary>
        public void UploadConfig(TextAsset xmlConfig )
        {
            string url = apiCurrentUrl + "data/config/";

            WWWForm form = new WWWForm();
            form.AddBinaryData("config.xml", xmlConfig.bytes, "config.xml", "text/xml");

			StartCoroutine(WebApiHelper.postData(jsonData =>
				{
					if (!string.IsNullOrEmpty(jsonData) && !jsonData.Contains("error"))
					{
						if (debugEnabled)
							Debug.LogError("UploadConfig: " + jsonData);
					}
					else if (jsonData.Contains("error"))
					{
						if (debugEnabled)
							Debug.LogError("UploadConfig: " + jsonData);
					}
					else
					{
						if (debugEnabled)
							Debug.LogError("UploadConfig: " + jsonData);
					}
				}, url, form));
        }
		#region Debug
		/// <summary>
		/// Serializes the whole value to JSON and logs it, but only when debugEnabled is set.
		/// </summary>
		private void Output<T>(T data)
		{
			if (debugEnabled)
				Debug.Log("AzureWebAppApiManager Out: " + JsonConvert.SerializeObject(data));
		}

		/// <summary>
		/// For a List&lt;T&gt; argument the compiler picks this overload over the generic one
		/// because it is more specific. Lists therefore log only their Count; for example, three
		/// entries log "AzureWebAppApiManager Out: 3".
		/// </summary>
		private void Output<T>(List<T> data)
		{
			if (debugEnabled)
				Debug.Log("AzureWebAppApiManager Out: " + data.Count);
		}
		#endregion
		#endregion

}
