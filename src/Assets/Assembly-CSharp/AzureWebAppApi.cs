/*
 * Wraps a REST backend with RestSharp and defines the JSON payload shapes it exchanges. Each
 * AzureWebAppApi method builds one request relative to the base URL given to the constructor and
 * sends it with ExecuteAsync. The caller's callback then receives the deserialized Data together
 * with the raw IRestResponse. POST and PUT bodies are JSON written by CustomJsonSerializer, while
 * GET filters travel as a JSON string in a "param" header. WARaceRecordData also gathers speed
 * samples and nitro use during a race, mirroring its nitro list into a JSON string field, and
 * turns a finished record into leaderboard and best-car payloads.
 */
using System;
using System.Collections.Generic;
using RestSharp;
using Newtonsoft.Json;
using LitJson;
using UnityEngine;

public class AzureWebAppApi
{
	RestClient restClient;
	private string _baseUrl = "https://api.example/api/";

	public AzureWebAppApi( string baseUrl )
	{
		_baseUrl = baseUrl;
		// Every request method below shares this one client, so each resource path is resolved
		// against this base URL.
		restClient = new RestClient( baseUrl );
	}

	public void UploadConfig( TextAsset xmlConfig )
	{
		var request = new RestRequest( "data/config/",Method.POST );
		request.AddFile( "config.xml", xmlConfig.bytes, "config.xml" );
		// The response is discarded, so callers get no notice of completion or failure.
		restClient.ExecuteAsync( request, r => { }  );
	}


	public void Leaderboard(Action<List<WALeaderboardDisplayData>,IRestResponse> callback)
	{
		var request = new RestRequest("leaderboard/",Method.GET);
		// Data is only as good as deserialization of the body, so callers should check the
		// IRestResponse status and error alongside it.
		restClient.ExecuteAsync<List<WALeaderboardDisplayData>>( request, response => { callback(response.Data, response); });

	}
	public void LeaderboardMyPostion(string id, Action<List<WALeaderboardDisplayData>,IRestResponse> callback)
	{
		// The id is appended to the path as-is, with no encoding.
		var request = new RestRequest("leaderboard/mypos/"+id,Method.GET);
		restClient.ExecuteAsync<List<WALeaderboardDisplayData>>( request, response => { callback(response.Data, response); });

	}

	public void LeaderboardFacebook(List<string> facebookIds, Action<List<WALeaderboardDisplayData>,IRestResponse> callback)
	{
		var request = new RestRequest("leaderboard/fb/",Method.GET);
		// A GET request carries no body here, so the id list is sent as a JSON array string in a
		// custom header.
		request.AddHeader("param", JsonConvert.SerializeObject(facebookIds));

		restClient.ExecuteAsync<List<WALeaderboardDisplayData>>( request, response => { callback(response.Data, response); });

	}

	public void LeaderboardPlayerPosition(string id,Action<WALeaderboardDisplayData,IRestResponse> callback)
	{
		var request = new RestRequest("leaderboard/playerpos/"+id,Method.GET);
		restClient.ExecuteAsync<WALeaderboardDisplayData>( request, response => { callback(response.Data, response); });

	}

	public void Pvp( WARaceDataSearchParams searchParams, Action<List<WAPvpData>,IRestResponse> callback)
	{
		var request = new RestRequest("racedata/pvp/",Method.GET);
		request.AddHeader("param", JsonConvert.SerializeObject(searchParams));
		restClient.ExecuteAsync<List<WAPvpData>>( request, response => { callback(response.Data, response); });
	}

	public void Authenticate( WAUserAuthDetails userDetails, Action<WAPlayerData, IRestResponse> callback )
	{
		var request = new RestRequest( "user/auth/", Method.POST );
		// The serializer and JSON format are set before AddBody because AddBody serializes using
		// the request's settings at the moment it is called.
		request.JsonSerializer = new CustomJsonSerializer();
		request.RequestFormat = DataFormat.Json;
		request.AddBody( userDetails );
		restClient.ExecuteAsync<WAPlayerData>( request, response => { callback(response.Data, response); } );
	}

	public void LinkToFacebook(WAUserAuthDetails userDetails, Action<WAPlayerData, IRestResponse> callback )
	{
		var request = new RestRequest( "user/fblink/", Method.POST );
		request.JsonSerializer = new CustomJsonSerializer();
		request.RequestFormat = DataFormat.Json;
		request.AddBody( userDetails );
		restClient.ExecuteAsync<WAPlayerData>( request, response => { callback(response.Data, response); } );
	}

	public void AddLeaderboardData( WALeaderboardData data, Action<WALeaderboardData,IRestResponse> callback )
	{
		var request = new RestRequest("leaderboard/",Method.POST);
		request.JsonSerializer = new CustomJsonSerializer();
		request.RequestFormat = DataFormat.Json;
		request.AddBody(data);

		restClient.ExecuteAsync<WALeaderboardData>( request, response => { callback(response.Data, response); } );
	}

	public void AddRaceData( WARaceRecordData data, Action<WARaceRecordData,IRestResponse> callback )
	{

		var request = new RestRequest("racedata/",Method.POST);
		request.JsonSerializer = new CustomJsonSerializer();
		request.RequestFormat = DataFormat.Json;
		request.AddBody(data);

		restClient.ExecuteAsync<WARaceRecordData>( request, response => { callback(response.Data, response); } );
	}

	public void AddCarData( WAPlayerBestCarData data, Action<WAPlayerBestCarData,IRestResponse> callback )
	{
		var request = new RestRequest("cardata/",Method.POST);
		request.JsonSerializer = new CustomJsonSerializer();
		request.RequestFormat = DataFormat.Json;
		request.AddBody(data);
		

		restClient.ExecuteAsync<WAPlayerBestCarData>( request, response => { callback(response.Data, response); } );
	}

	public void AddPlayerData( WAPlayerData data, Action<WAPlayerData,IRestResponse> callback )
	{
		var request = new RestRequest("user/",Method.POST);
		request.JsonSerializer = new CustomJsonSerializer();
		request.RequestFormat = DataFormat.Json;
		request.AddBody(data);
		restClient.ExecuteAsync<WAPlayerData>( request, response => { callback(response.Data, response); } );
	}

	public void BlockUser(string id, Action<WAPlayerData,IRestResponse> callback )
	{
		// This POST has no body; the target user is identified only by the id in the path.
		var request = new RestRequest("user/block/"+id,Method.POST);

		restClient.ExecuteAsync<WAPlayerData>( request, response => { callback(response.Data, response); } );
	}

	public void UpdatePlayer( WAPlayerData data, Action<WAPlayerData,IRestResponse> callback )
	{
		var request = new RestRequest("user/",Method.PUT);
		request.JsonSerializer = new CustomJsonSerializer();
		request.RequestFormat = DataFormat.Json;
		request.AddBody(data);
		restClient.ExecuteAsync<WAPlayerData>( request, response => { callback(response.Data, response); } );
	}

	public void UpdateResourceData( WAResourceUpdateInfo data, Action<int,IRestResponse> callback )
	{
		var request = new RestRequest("user/updateResource/",Method.POST);
		request.JsonSerializer = new CustomJsonSerializer();
		request.RequestFormat = DataFormat.Json;
		request.AddBody(data);
		// The non-generic call returns raw content, which is parsed as an integer. "42" gives 42,
		// while empty or non-numeric content leaves value at 0, which looks the same as a real
		// zero.
		restClient.ExecuteAsync( request, response => { int value; int.TryParse(response.Content, out value); callback(value, response); } );
	}
}

/// <summary>
/// The resource counts are nullable, so a missing value can be told apart from zero.
/// </summary>
public class WAPlayerData
{
	public string id { get; set; }
	public string name { get; set; }
	public int? cash { get; set; }
	public int? gold { get; set; }
	public int? researchPoints { get; set; }
	public string uniqueIdentifier { get; set; }
	public string profileImage { get; set; }
	public string facebookId { get; set; }
	public bool blocked { get; set; }
}

public class WARaceRecordData
{
	public string id { get; set; }
	public string levelID { get; set; }
	public string carName { get; set; }
	public float finishTime { get; set; }
	public float maxSpeed { get; set; }
	public float averageSpeed { get; set; }

	/// <summary>
	/// Holds the JSON form of nitroDatas. saveToJson writes it and loadFromJson rebuilds the list
	/// from it, so the nitro list travels with the record as a string.
	/// </summary>
	public string nitroJosonData { get; set; }

	/// <summary>
	/// Running sum and count of sampled speeds, used only to compute averageSpeed in record.
	/// </summary>
	private float totalSpeedTrack;
	private int speedTrackCount;
	private List<NitroData> nitroDatas = new List<NitroData>();

	//info
	public string playerName{ get; set; }
	public string carTier { get; set; }
	public int carPower { get; set; }
	public float carGrip { get; set; }
	public float carFriction { get; set; }
	public string filterID { get; set; }
	public float mass{ get; set; }
	public string uniqueIdentifier{ get; set; }
	public string carSkinId{ get; set; }
	public float motorMax{ get; set; }

	public int agressionType{ get; set; }
	public int agressionLevel{ get; set; }

	public string message{get;set;}

	public void saveToJson() {
		nitroJosonData = JsonMapper.ToJson(nitroDatas);
	}

	public void loadFromJson() {
	
		// A null or empty string is replaced with "[]" so deserialization yields an empty list
		// instead of failing.
		if (nitroJosonData == string.Empty || nitroJosonData == null) {
			nitroJosonData = "[]";
		}
		nitroDatas = JsonMapper.ToObject<List<NitroData>>(nitroJosonData);
	}

	public List<NitroData> getNitroDataList() {
		return nitroDatas;
	}

	/// <summary>
	/// Meant to be called repeatedly during a race, and each call adds one speed sample. For
	/// samples 10, 20 and 30, the total is 60, the count is 3 and averageSpeed is 20. A null car is
	/// ignored.
	/// </summary>
	public void record(Car car) {

		if (car != null) {

			float speed = car.m_rigidbody.velocity.magnitude;

			// maxSpeed is the engine's rated top speed from getEngineMaxSpeed(0), not the highest
			// speed sampled.
			this.maxSpeed = car.getEngineMaxSpeed (0);

			this.mass = car.pattern.mass;

			totalSpeedTrack += speed;
			speedTrackCount++;

			averageSpeed = totalSpeedTrack / speedTrackCount;

			// Builds a key such as "maxSpeed_friction_grip_carName_levelID". The float parts use
			// ToString, so their text depends on the current culture.
			filterID = maxSpeed.ToString () + "_" + carFriction.ToString () + "_" + carGrip.ToString () + "_" + carName + "_" + levelID;

		}
	}

	public void addNitro(Nitro nitro, bool save = true) {

		NitroData nd = new NitroData ();

		nd.capacity = nitro.capacity;
		// Seconds since the current scene loaded, marking when this nitro was used.
		nd.startTime = Time.timeSinceLevelLoad;
		nd.properties = nitro.properties;
		nitroDatas.Add (nd);

		if (save) {
			saveToJson ();
		}
	}

	public void addNitro(NitroData nitroData, bool save = true) {
		nitroDatas.Add (nitroData);

		if (save) {
			saveToJson ();
		}
	}

	/// <summary>
	/// Unlike addNitro, this defaults to not saving, so nitroJosonData keeps the removed entry
	/// until saveToJson is called. RemoveAt throws on an index outside the list.
	/// </summary>
	public void removeAtNitro(int index, bool save = false) {
		nitroDatas.RemoveAt (index);

		if (save) {
			saveToJson ();
		}
	}

	/// <summary>
	/// The car fields come from the player's best purchased car, not from this record's carName.
	/// Only levelID and finishTime come from the race itself.
	/// </summary>
	public WALeaderboardData getLeaderboardData() {
		var ph = GameManager.Player.carCollectionInstance.getBestPurchasedHolder;
		return getLeaderboardData (PlayerLocalData.UniqueIdentifier, ph);
	}

	public WALeaderboardData getLeaderboardData(string uniqueIdentifier,PlayerCarHolder ph) {
		WALeaderboardData ld = new WALeaderboardData ();
		ld.uniqueIdentifier = uniqueIdentifier;
		ld.carTier = ph.patternInstance.tier.ToString();
		ld.carName = ph.patternInstance.displayName;
		ld.carPower = (double)ph.patternInstance.getHP();
		ld.levelID = levelID;
		ld.bestFinishTime = (double)finishTime;
		// Score depends on bestFinishTime set just above, so it must be computed after that
		// assignment.
		ld.calcScore ();
		return ld;
	}

	/// <summary>
	/// Shares the car-field mapping with getLeaderboardData but carries no race-specific data.
	/// </summary>
	public WAPlayerBestCarData getPlayerBestCarData(string uniqueIdentifier,PlayerCarHolder ph) {
		WAPlayerBestCarData ld = new WAPlayerBestCarData ();
		ld.uniqueIdentifier = uniqueIdentifier;
		ld.carTier = ph.patternInstance.tier.ToString();
		ld.carName = ph.patternInstance.displayName;
		ld.carPower = (double)ph.patternInstance.getHP();
		return ld;
	}

	public WAPlayerBestCarData getPlayerBestCarData() {
		var ph = GameManager.Player.carCollectionInstance.getBestPurchasedHolder;
		return getPlayerBestCarData (PlayerLocalData.UniqueIdentifier, ph);
	}

	public override string ToString() {
		return uniqueIdentifier + "," + levelID + "," + carName;
	}
}

public class WAPvpData : WARaceRecordData {

	public string profileImage { get; set; }

	public Texture2D getTexture2DProfileImage() {
		Debug.LogError ("profileImage:" + profileImage);
		// A null or empty value, or one containing ".png", falls back to a placeholder image
		// chosen by playerName.
		if (profileImage == null || profileImage == string.Empty || profileImage.Contains(".png")) {
			return GameManager.Singleton.getFakeProfileImageByName (playerName);
		} else {
			// Otherwise the string is read as a JSON array of byte values. LoadImage replaces the
			// 1x1 placeholder size with the decoded image's dimensions.
			byte[] bytes = LitJson.JsonMapper.ToObject<byte[]>(profileImage);
			Texture2D tex = new Texture2D(1,1);
			tex.LoadImage(bytes);
			return tex;
		}
	}
}

public class WAPlayerBestCarData
{
	public string id { get; set; }
	//info
	public string carTier { get; set; }
	public Double? carPower { get; set; }
	public string carName { get; set; }
	public string uniqueIdentifier{ get; set; }
}

public class WALeaderboardData
{
	public string id { get; set; }
	//info
	public string carTier { get; set; }
	public string carName { get; set; }
	public string levelID { get; set; }
	public Double? bestFinishTime { get; set; }
	public Double? carPower { get; set; }
	public int? score { get; set; }
	public string uniqueIdentifier{ get; set; }
	public string message{get;set;}

	/// <summary>
	/// The score falls linearly from earnablePoints at time 0 to 0 at maximumTrackTimes. For
	/// example, 120 s gives 100000 / 240 * 120 = 50000, and times over 240 s give negative scores.
	/// Because bestFinishTime is nullable, a null time makes the int cast throw.
	/// </summary>
	public void calcScore(int earnablePoints = 100000, float maximumTrackTimes = 240f)
	{
		
		var base_time = maximumTrackTimes - bestFinishTime;
		var trackScore = earnablePoints / maximumTrackTimes * base_time;
		score = (int)trackScore;
	}
}
/// <summary>
/// Leaderboard rows returned for display add rank, name and image fields to the stored entry.
/// </summary>
public class WALeaderboardDisplayData : WALeaderboardData
{
	public string number{ get; set; }
	public float position{ get; set; }
	public string name{ get; set; }
	public string profileImage{ get; set; }
}


/// <summary>
/// Serialized whole into the "param" header by Pvp to filter opponent race records.
/// </summary>
public class WARaceDataSearchParams
{
	public float averageSpeedMin { get; set; }
	public float averageSpeedMax { get; set; }
	public string levelID { get; set; }
	public float minSpeed { get; set; }
	public float maxSpeed { get; set; }
	public string cartier{ get; set; }
}


//Request Json Classes
public class WAUserAuthDetails
{
	public string name { get; set; }
	public int cash { get; set; }
	public int gold { get; set; }
	public int researchPoints { get; set; }
	public string uniqueIdentifier { get; set; }
	public string profileImage { get; set; }
	public string facebookId { get; set; }

	//latest racing record
	public string carTier{ get; set; }
	public string carName{ get; set; }
	public string levelID{ get; set; }
	public Double? bestFinishTime{ get; set; }
	public Double? carPower { get; set; }
	public Double? score { get; set; }
}

/// <summary>
/// Body for user/updateResource. The server replies with a bare integer, which UpdateResourceData
/// parses.
/// </summary>
public class WAResourceUpdateInfo
{

	public string playerId { get; set; }
	public WAResourceType resourceType { get; set; }
	public int amount { get; set; }
}
