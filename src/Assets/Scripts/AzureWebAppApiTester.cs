/*
 * Gives a MonoBehaviour a set of public parameterless methods that each send one request to a web
 * API and log the reply. Each method reads InputField text, builds either a URL path or a request
 * object, and starts a WebApiHelper coroutine. Request objects are sent as Json.NET JSON: as a
 * "param" form field, as raw UTF-8 bytes, or, for the config upload, as a multipart form. Each
 * callback treats a non-empty reply without the substring "error" as success, deserializes it into
 * the expected type and logs it. Parsing of input happens before the coroutine starts, so bad
 * numeric text throws and sends nothing.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using RestSharp;
using UnityEngine;
using UnityEngine.UI;

public class AzureWebAppApiTester : MonoBehaviour
{

    /// <summary>
    /// Static, so every instance shares one value and the most recent Start to run sets it.
    /// </summary>
    private static AzureWebAppApi api;
    /// <summary>
    /// Every endpoint path is appended straight onto this string, so it must end with '/';
    /// appending "leaderboard" to ".../api/" gives ".../api/leaderboard". The serialized Inspector
    /// value replaces this default.
    /// </summary>
    [SerializeField] private string apiBaseUrl = "https://raceapi.example/api/";

    /// <summary>
    /// Player id used by most methods: as a URL segment, as uniqueIdentifier, or as playerId.
    /// </summary>
    public InputField idInput;

    public InputField pvpAvgMin;
    public InputField pvpAvgMax;
    public InputField pvpLevelId;
    public InputField pvpSpeedMin;
    public InputField pvpSpeedMax;
    public InputField pvpCarTier;
    
    public InputField uName;
    public InputField uCash;
    public InputField uGold;
    public InputField uFuel;
    public InputField uProfileImg;
    public InputField uFb;
    
    public InputField lbCarTier;
    public InputField lbCarName;
    public InputField lbLevelId;
    public InputField lbBestFinishTime;
    public InputField lbCarPower;
    public InputField lbScore;
    
    public InputField rdLevelID;
    public InputField rdCarName;
    public InputField rdFinishTime;
    public InputField rdMaxSpeed;
    public InputField rdAverageSpeed;
    public InputField rdNitroJosonData;
    public InputField rdCarTier;
    public InputField rdCarPower;
    public InputField rdCarGrip;
    public InputField rdCarFriction;
    public InputField rdFilterID;
    public InputField rdMass;
    public InputField rdCarSkinId;
    public InputField rdMotorMax;
    public InputField rdAgressionType;
    public InputField rdAgressionLevel;

    public InputField cdCarTier;
    public InputField cdCarPower;
    public InputField cdCarName;

    /// <summary>
    /// Comma-separated ids read by LeaderoardFB.
    /// </summary>
    public InputField lbFbIds;
    
    public InputField resAmount;
    /// <summary>
    /// The chosen option's text must match a WAResourceType member name exactly; see
    /// UpdateResources.
    /// </summary>
    public Dropdown resResourceType;

    /// <summary>
    /// Its raw bytes are the file that UploadConfig sends.
    /// </summary>
    public TextAsset configForUpload;
    
    
    
    private void Start()
    {
        // Built from the serialized base URL, so it sees the Inspector value rather than the field
        // default.
        api = new AzureWebAppApi(apiBaseUrl);
    }

    public void Leaderoard()
    {
        // getData takes the callback first and the URL last; the callback gets the reply body as a
        // string.
        StartCoroutine(WebApiHelper.getData(delegate(string jsonData)
        {
            // The success test is a plain substring check, so a valid reply that contains "error"
            // anywhere, such as in a player name, takes the else branch.
            if (!string.IsNullOrEmpty(jsonData) && !jsonData.Contains("error"))
            {
                var leaderboardResult = JsonConvert.DeserializeObject<List<WALeaderboardDisplayData>>(jsonData);
                // List<T> does not override ToString, so this prints the type name and not the
                // entries.
                Debug.LogError("Leaderoard: " + leaderboardResult);
            }
            else
            {
                Debug.LogError("Leaderoard: " + jsonData);
            }
        }, apiBaseUrl + "leaderboard"));
    }

    public void LeaderoardMyPos()
    {
        // idInput text is appended without URL escaping; an id containing '/' or '?' changes the
        // path or adds a query.
        var url = apiBaseUrl + "leaderboard/mypos/" + idInput.text;
        StartCoroutine(WebApiHelper.getData(delegate(string jsonData)
        {
            if (!string.IsNullOrEmpty(jsonData) && !jsonData.Contains("error"))
            {
                Debug.LogError("LeaderoardMyPos: " + jsonData);
                var leaderboardResult = JsonConvert.DeserializeObject<List<WALeaderboardDisplayData>>(jsonData);
                Debug.LogError("LeaderoardMyPos: " + leaderboardResult);
            }
            else
            {
                Debug.LogError("LeaderoardMyPos: " + jsonData);
            }
        }, url));
    }

    public void LeaderoardPlayerPos()
    {
        var url = apiBaseUrl + "leaderboard/playerpos/" + idInput.text;
        StartCoroutine(WebApiHelper.getData(delegate(string jsonData)
        {
            if (!string.IsNullOrEmpty(jsonData) && !jsonData.Contains("error"))
            {
                // This endpoint's reply is read as a single entry, not a list.
                var leaderboardResult = JsonConvert.DeserializeObject<WALeaderboardDisplayData>(jsonData);
                Debug.LogError("LeaderoardPlayerPos: " + leaderboardResult);
            }
            else
            {
                Debug.LogError("LeaderoardPlayerPos: " + jsonData);
            }
        }, url));
    }

    public void LeaderoardFB()
    {
        var jsonString = new List<string>();
        // Split keeps spaces and empty pieces: "a, b" gives "a" and " b", and empty text gives one
        // empty string.
        jsonString.AddRange(lbFbIds.text.Split(','));

        var url = apiBaseUrl + "leaderboard/fb/";
        // The list goes as a JSON array string in one form field; "1,2" becomes ["1","2"] under
        // the key "param".
        var requestData = new Dictionary<string, string>
        {
            {"param", JsonConvert.SerializeObject(jsonString)}
        };
        // This postData overload takes a string dictionary of form fields after the URL.
        StartCoroutine(WebApiHelper.postData(delegate(string jsonData)
        {
            if (!string.IsNullOrEmpty(jsonData) && !jsonData.Contains("error"))
            {
                var leaderboardResult = JsonConvert.DeserializeObject<List<WALeaderboardDisplayData>>(jsonData);
                Debug.LogError("LeaderoardMyPos: " + leaderboardResult);
                Debug.LogError("LeaderoardMyPos: " + jsonData);
            }
            else
            {
                Debug.LogError("LeaderoardMyPos: " + jsonData);
            }
        }, url, requestData));
    }

    public void Pvp()
    {
        // These four float.Parse calls have no empty-text default, unlike the other builders, so
        // any blank field throws FormatException. Parsing uses the current culture, so "1.5" may
        // fail where the decimal separator is a comma. An empty tier is sent as null instead of
        // "".
        WARaceDataSearchParams requestParams = new WARaceDataSearchParams
        {
            averageSpeedMin = float.Parse(pvpAvgMin.text),
            averageSpeedMax = float.Parse(pvpAvgMax.text),
            levelID = pvpLevelId.text,
            minSpeed = float.Parse(pvpSpeedMin.text),
            maxSpeed = float.Parse(pvpSpeedMax.text),
            cartier = !string.IsNullOrEmpty(pvpCarTier.text) ? pvpCarTier.text : null,
        };

        // Logs the exact JSON that goes into the "param" field.
        Debug.Log("WARaceDataSearchParams " + JsonConvert.SerializeObject(requestParams));

        var url = apiBaseUrl + "racedata/pvp/";
        var requestData = new Dictionary<string, string>
        {
            {"param", JsonConvert.SerializeObject(requestParams)}
        };

        StartCoroutine(WebApiHelper.postData(delegate(string jsonData)
        {
            if (!string.IsNullOrEmpty(jsonData) && !jsonData.Contains("error"))
            {
                var leaderboardResult = JsonConvert.DeserializeObject<List<WAPvpData>>(jsonData);
                Debug.LogError("LeaderoardMyPos: " + leaderboardResult);
                Debug.LogError("LeaderoardMyPos: " + jsonData);
            }
            else
            {
                Debug.LogError("LeaderoardMyPos: " + jsonData);
            }
        }, url, requestData));
    }

    public void Authenticate()
    {
        var url = apiBaseUrl + "user/auth/";
        // Here the dictionary holds only a Content-Type of "text/json" and goes alongside the byte
        // body, not as form fields.
        var requestData = new Dictionary<string, string>
        {
            {"Content-Type", "text/json"}
        };
        // Built from the user input fields; numeric fields left blank become 0.
        var data = getUserAuthDetails();
        var jsonStr = JsonConvert.SerializeObject(data);
        var rawdata = Encoding.UTF8.GetBytes(jsonStr);
        
        // This postData overload takes the URL, the raw body bytes and the string dictionary, in
        // that order.
        StartCoroutine(WebApiHelper.postData(delegate(string jsonData)
        {
            if (!string.IsNullOrEmpty(jsonData) && !jsonData.Contains("error"))
            {
                var leaderboardResult = JsonConvert.DeserializeObject<WAPlayerData>(jsonData);
                Debug.LogError("LeaderoardMyPos: " + leaderboardResult);
                Debug.LogError("LeaderoardMyPos: " + jsonData);
            }
            else
            {
                Debug.LogError("LeaderoardMyPos: " + jsonData);
            }
        }, url, rawdata, requestData));
    }

    public void LinkToFB()
    {
        // The body is identical to the one Authenticate sends; only the endpoint differs.
        var data = getUserAuthDetails();
        
        var url = apiBaseUrl + "user/fblink/";
        var requestData = new Dictionary<string, string>
        {
            {"Content-Type", "text/json"}
        };
        var jsonStr = JsonConvert.SerializeObject(data);
        var rawdata = Encoding.UTF8.GetBytes(jsonStr);

        StartCoroutine(WebApiHelper.postData(delegate(string jsonData)
        {
            if (!string.IsNullOrEmpty(jsonData) && !jsonData.Contains("error"))
            {
                var leaderboardResult = JsonConvert.DeserializeObject<WAPlayerData>(jsonData);
                Debug.LogError("LeaderoardMyPos: " + leaderboardResult);
                Debug.LogError("LeaderoardMyPos: " + jsonData);
            }
            else
            {
                Debug.LogError("LeaderoardMyPos: " + jsonData);
            }
        }, url, rawdata, requestData));
    }

    public void BlockUser()
    {
        // A GET whose reply is read as player data.
        var url = apiBaseUrl + "user/block/" + idInput.text;
        
        StartCoroutine(WebApiHelper.getData(delegate(string jsonData)
        {
            if (!string.IsNullOrEmpty(jsonData) && !jsonData.Contains("error"))
            {
                var leaderboardResult = JsonConvert.DeserializeObject<WAPlayerData>(jsonData);
                Debug.LogError("BlockUser: " + leaderboardResult);
            }
            else
            {
                Debug.LogError("BlockUser: " + jsonData);
            }
        }, url));
    }

    public void AddPlayerData()
    {
        // The (int?) casts give each conditional a nullable type so it can be assigned, but blank
        // input still yields 0, not null, so the server receives 0.
        WAPlayerData requestData = new WAPlayerData
        {
            name = uName.text,
            uniqueIdentifier = idInput.text,
            cash = !string.IsNullOrEmpty(uCash.text) ? (int?) int.Parse(uCash.text) : 0,
            gold = !string.IsNullOrEmpty(uGold.text) ? (int?) int.Parse(uGold.text) : 0,
            researchPoints = !string.IsNullOrEmpty(uFuel.text) ? (int?) int.Parse(uFuel.text) : 0,
            profileImage = uProfileImg.text,
            facebookId = uFb.text,
        };

        var url = apiBaseUrl + "user/";
        var requestHeader = new Dictionary<string, string>
        {
            {"Content-Type", "text/json"}
        };
        var jsonStr = JsonConvert.SerializeObject(requestData);
        var rawdata = Encoding.UTF8.GetBytes(jsonStr);
        
        StartCoroutine(WebApiHelper.postData(delegate(string jsonData)
        {
            if (!string.IsNullOrEmpty(jsonData) && !jsonData.Contains("error"))
            {
                var leaderboardResult = JsonConvert.DeserializeObject<WAPlayerData>(jsonData);
                Debug.LogError("LeaderoardMyPos: " + leaderboardResult);
                Debug.LogError("LeaderoardMyPos: " + jsonData);
            }
            else
            {
                Debug.LogError("LeaderoardMyPos: " + jsonData);
            }
        }, url, rawdata, requestHeader));
    }

    public void AddLeaderboardData()
    {
        // Blank time, power or score are sent as 0; bestFinishTime and carPower go through
        // double.Parse and score through int.Parse.
        WALeaderboardData requestData = new WALeaderboardData
        {
            carTier = lbCarTier.text,
            carName = lbCarName.text,
            levelID = lbLevelId.text,
            bestFinishTime = !string.IsNullOrEmpty(lbBestFinishTime.text) ? (double?) double.Parse(lbBestFinishTime.text) : 0,
            carPower = !string.IsNullOrEmpty(lbCarPower.text) ? (double?) double.Parse(lbCarPower.text) : 0,
            score = (int?) (!string.IsNullOrEmpty(lbScore.text) ? (int?) int.Parse(lbScore.text) : 0),
            uniqueIdentifier = idInput.text,
        };

        var url = apiBaseUrl + "leaderboard/";
        var requestHeader = new Dictionary<string, string>
        {
            {"Content-Type", "text/json"}
        };
        var jsonStr = JsonConvert.SerializeObject(requestData);
        var rawdata = Encoding.UTF8.GetBytes(jsonStr);
        
        StartCoroutine(WebApiHelper.postData(delegate(string jsonData)
        {
            if (!string.IsNullOrEmpty(jsonData) && !jsonData.Contains("error"))
            {
                var leaderboardResult = JsonConvert.DeserializeObject<WALeaderboardData>(jsonData);
                Debug.LogError("LeaderoardMyPos: " + leaderboardResult);
                Debug.LogError("LeaderoardMyPos: " + jsonData);
            }
            else
            {
                Debug.LogError("LeaderoardMyPos: " + jsonData);
            }
        }, url, rawdata, requestHeader));
    }

    public void AddRaceData()
    {
        // Most numeric fields fall back to 0 when blank. carPower, agressionType and
        // agressionLevel use int.Parse, so "12.5" in one of them throws FormatException.
        WARaceRecordData requestData = new WARaceRecordData
        {
            uniqueIdentifier = idInput.text,
            levelID = rdLevelID.text,
            carName = rdCarName.text,
            finishTime = !string.IsNullOrEmpty(rdFinishTime.text) ? float.Parse(rdFinishTime.text) : 0,
            maxSpeed = !string.IsNullOrEmpty(rdMaxSpeed.text) ? float.Parse(rdMaxSpeed.text) : 0,
            averageSpeed = !string.IsNullOrEmpty(rdAverageSpeed.text) ? float.Parse(rdAverageSpeed.text) : 0,
            nitroJosonData = rdNitroJosonData.text,
            carTier = rdCarTier.text,
            carPower = !string.IsNullOrEmpty(rdCarPower.text) ? int.Parse(rdCarPower.text) : 0,
            carGrip = !string.IsNullOrEmpty(rdCarGrip.text) ? float.Parse(rdCarGrip.text) : 0,
            carFriction = !string.IsNullOrEmpty(rdCarFriction.text) ? float.Parse(rdCarFriction.text) : 0,
            filterID = rdFilterID.text,
            mass = !string.IsNullOrEmpty(rdMass.text) ? float.Parse(rdMass.text) : 0,
            carSkinId = rdCarSkinId.text,
            motorMax = !string.IsNullOrEmpty(rdMotorMax.text) ? float.Parse(rdMotorMax.text) : 0,
            agressionType = !string.IsNullOrEmpty(rdAgressionType.text) ? int.Parse(rdAgressionType.text) : 0,
            agressionLevel = !string.IsNullOrEmpty(rdAgressionLevel.text) ? int.Parse(rdAgressionLevel.text) : 0,
        };
        
        var url = apiBaseUrl + "racedata/";
        var requestHeader = new Dictionary<string, string>
        {
            {"Content-Type", "text/json"}
        };
        var jsonStr = JsonConvert.SerializeObject(requestData);
        var rawdata = Encoding.UTF8.GetBytes(jsonStr);
        
        StartCoroutine(WebApiHelper.postData(delegate(string jsonData)
        {
            if (!string.IsNullOrEmpty(jsonData) && !jsonData.Contains("error"))
            {
                var leaderboardResult = JsonConvert.DeserializeObject<WARaceRecordData>(jsonData);
                Debug.LogError("LeaderoardMyPos: " + leaderboardResult);
                Debug.LogError("LeaderoardMyPos: " + jsonData);
            }
            else
            {
                Debug.LogError("LeaderoardMyPos: " + jsonData);
            }
        }, url, rawdata, requestHeader));
    }

    public void AddCarData()
    {
        // Blank carPower is sent as 0.
        WAPlayerBestCarData requestData = new WAPlayerBestCarData
        {
            uniqueIdentifier = idInput.text,
            carTier = cdCarTier.text,
            carPower = !string.IsNullOrEmpty(cdCarPower.text) ? (double?) double.Parse(cdCarPower.text) : 0,
            carName = cdCarName.text,
        };  

        var url = apiBaseUrl + "cardata/";
        var requestHeader = new Dictionary<string, string>
        {
            {"Content-Type", "text/json"}
        };
        var jsonStr = JsonConvert.SerializeObject(requestData);
        var rawdata = Encoding.UTF8.GetBytes(jsonStr);

        StartCoroutine(WebApiHelper.postData(delegate(string jsonData)
        {
            if (!string.IsNullOrEmpty(jsonData) && !jsonData.Contains("error"))
            {
                var leaderboardResult = JsonConvert.DeserializeObject<WAPlayerBestCarData>(jsonData);
                Debug.LogError("LeaderoardMyPos: " + leaderboardResult);
                Debug.LogError("LeaderoardMyPos: " + jsonData);
            }
            else
            {
                Debug.LogError("LeaderoardMyPos: " + jsonData);
            }
        }, url, rawdata, requestHeader));
    }

    public void UpdatePlayerInfo()
    {
        // Posts to the same endpoint as AddPlayerData but sets only name, id and profile image;
        // cash, gold, researchPoints and facebookId stay at their defaults in the JSON.
        WAPlayerData requestData = new WAPlayerData
        {
            name = uName.text,
            uniqueIdentifier = idInput.text,
            profileImage = uProfileImg.text,
        };

        var url = apiBaseUrl + "user/";
        var requestHeader = new Dictionary<string, string>
        {
            {"Content-Type", "text/json"}
        };
        var jsonStr = JsonConvert.SerializeObject(requestData);
        var rawdata = Encoding.UTF8.GetBytes(jsonStr);
        
        StartCoroutine(WebApiHelper.postData(delegate(string jsonData)
        {
            if (!string.IsNullOrEmpty(jsonData) && !jsonData.Contains("error"))
            {
                var leaderboardResult = JsonConvert.DeserializeObject<WAPlayerData>(jsonData);
                Debug.LogError("LeaderoardMyPos: " + leaderboardResult);
                Debug.LogError("LeaderoardMyPos: " + jsonData);
            }
            else
            {
                Debug.LogError("LeaderoardMyPos: " + jsonData);
            }
        }, url, rawdata, requestHeader));
    }

    public void UpdateResources()
    {
        WAResourceUpdateInfo requestData = new WAResourceUpdateInfo
        {
            amount = int.Parse(resAmount.text),
            resourceType = (WAResourceType) Enum.Parse(typeof(WAResourceType), resResourceType.options[resResourceType.value].text),
            playerId = idInput.text
        };

        var url = apiBaseUrl + "user/updateResource/";
        var requestHeader = new Dictionary<string, string>
        {
            {"Content-Type", "text/json"}
        };
        var jsonStr = JsonConvert.SerializeObject(requestData);
        var rawdata = Encoding.UTF8.GetBytes(jsonStr);
        
        StartCoroutine(WebApiHelper.postData(delegate(string jsonData)
        {
            if (!string.IsNullOrEmpty(jsonData) && !jsonData.Contains("error"))
            {
                // The reply must be bare integer text such as 42. Anything else throws
                // FormatException inside the callback, after the request has already finished.
                var leaderboardResult = int.Parse(jsonData);
                Debug.LogError("LeaderoardMyPos: " + leaderboardResult);
                Debug.LogError("LeaderoardMyPos: " + jsonData);
            }
            else
            {
                Debug.LogError("LeaderoardMyPos: " + jsonData);
            }
        }, url, rawdata, requestHeader));
    }

    public void UploadConfig()
    {
        var url = apiBaseUrl + "data/config/";

        // Adding binary data makes this a multipart form, unlike the JSON bodies sent by the other
        // methods.
        var postDataForm = new WWWForm();
        // Sends the current frame number as a text field next to the file.
        postDataForm.AddField("frameCount", Time.frameCount.ToString());
        // The form field name and the file name are both "config.xml". The bytes come from the
        // assigned TextAsset, so this throws if configForUpload is unassigned.
        postDataForm.AddBinaryData("config.xml", configForUpload.bytes, "config.xml", "text/xml");
        
        // This postData overload takes a WWWForm; the success branch logs only the raw reply,
        // since nothing is deserialized.
        StartCoroutine(WebApiHelper.postData(delegate(string jsonData)
        {
            if (!string.IsNullOrEmpty(jsonData) && !jsonData.Contains("error"))
            {
                Debug.LogError("LeaderoardMyPos: " + jsonData);
            }
            else
            {
                Debug.LogError("LeaderoardMyPos: " + jsonData);
            }
        }, url, postDataForm));
    }

    /// <summary>
    /// Shared by Authenticate and LinkToFB so both send the same body. Blank cash, gold and
    /// researchPoints (read from uFuel) become 0, and non-numeric text throws FormatException
    /// before any request starts.
    /// </summary>
    private WAUserAuthDetails getUserAuthDetails()
    {
        WAUserAuthDetails res = new WAUserAuthDetails
        {
            name = uName.text,
            uniqueIdentifier = idInput.text,
            cash = !string.IsNullOrEmpty(uCash.text) ? int.Parse(uCash.text) : 0,
            gold = !string.IsNullOrEmpty(uGold.text) ? int.Parse(uGold.text) : 0,
            researchPoints = !string.IsNullOrEmpty(uFuel.text) ? int.Parse(uFuel.text) : 0,
            profileImage = uProfileImg.text,
            facebookId = uFb.text,
        };

        return res;
    }

    /// <summary>
    /// Serializes data with Json.NET and logs it with an "Out " prefix.
    /// </summary>
    private void Output<T>(T data, IRestResponse response)
    {
        Debug.Log("Out " + JsonConvert.SerializeObject(data));
    }

    /// <summary>
    /// For List&lt;T&gt; arguments overload resolution picks this more specific form; the output is
    /// the same as the generic overload's.
    /// </summary>
    private void Output<T>(List<T> data, IRestResponse response)
    {
        Debug.Log("Out " + JsonConvert.SerializeObject(data));
    }
}
