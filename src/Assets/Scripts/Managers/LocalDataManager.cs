/*
 * Static accessors for the player's locally stored profile, progress and settings. Values live in
 * two stores: flags, identifiers, images, research points and fuel go through ObscuredPrefs under
 * fixed keys, while name, level, XP, currency, tutorial stage and nitro lists are string cells in
 * row 0 of the "player" table of MGData, parsed on every read. Only the decoded profile texture is
 * cached, so the other getters reread storage each time. Some getters also write: UniqueIdentifier
 * creates and stores an identifier on its first read, and Name builds and stores a fallback name
 * from that identifier.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System.Text;
using CodeStage.AntiCheat.ObscuredTypes;
using LitJson;

public class PlayerLocalData
{
    /// <summary>
    /// Shared in-memory player record; no member of this class reads or writes it.
    /// </summary>
    public static global::WAPlayerData PlayerData;

    /// <summary>
    /// Stored as 1 for true and -1 for false; a missing key reads as -1, so the default is false.
    /// The setter saves immediately.
    /// </summary>
    public static bool IsPlayerAuthenticated
    {
        get { return ObscuredPrefs.GetInt("PlayerLocalData_IsPlayerAuthenticated",-1) == 1; }
        set
        {
            ObscuredPrefs.SetInt("PlayerLocalData_IsPlayerAuthenticated", value == false ? -1 : 1);
            ObscuredPrefs.Save();
        }
    }

    public static bool isPlayerBlocked
    {
        get { return ObscuredPrefs.GetInt("PlayerLocalData_IsPlayerBlocked", -1) == 1; }
        set
        {
            ObscuredPrefs.SetInt("PlayerLocalData_IsPlayerBlocked", value == false ? -1 : 1);
            ObscuredPrefs.Save();
        }
    }

    /// <summary>
    /// The encoding is inverted compared with the flags above: -1, which is also the missing-key
    /// default, means true and 1 means false. The property therefore reads true until it is first
    /// set to false, which stores 1.
    /// </summary>
    public static bool FirstTimeAlwaysSelectManually
    {
        get { return ObscuredPrefs.GetInt("firstTimeAlwaysSelectManually", -1) == -1; }
        set
        {
            ObscuredPrefs.SetInt("firstTimeAlwaysSelectManually", value == false ? 1 : -1);
            ObscuredPrefs.Save();
        }
    }

	public static Player.Tutorials CurrentTutorial
	{
		// Stored as the enum's integer value with a default of 0; unlike the flag setters, this
		// setter does not call Save.
		get { return (Player.Tutorials)ObscuredPrefs.GetInt("current_tutorial_state", 0); }
		set { ObscuredPrefs.SetInt("current_tutorial_state", (int)value); }
	}


    public static string Name
    {
        get {
			// Reads the stored name, using "Anonymous" as the default when no cell exists.
			string name = MGData.getCell("player", 0, "player_name", "Anonymous").value;

			// An empty or "Anonymous" name is replaced by "Racer-" followed by the single
			// characters at positions 7, 12, 17, 22 and 35 of UniqueIdentifier and everything from
			// index 40 on with underscores removed. These Substring calls need an identifier at
			// least 40 characters long.
			if (name=="Anonymous" || name==string.Empty)
			{
				var playerName = "Racer-" + UniqueIdentifier.Substring(7,1) +
					UniqueIdentifier.Substring(12,1) +
					UniqueIdentifier.Substring(17,1) +
					UniqueIdentifier.Substring(22,1) +
					UniqueIdentifier.Substring(35,1) +
					UniqueIdentifier.Substring(40,UniqueIdentifier.Length - 40).Replace("_",string.Empty);
				
				name = playerName;
				// Storing the generated name through the setter means later reads return it
				// directly instead of building it again.
				Name = playerName;
			}

			//truncate name if it has space
			var index = name.IndexOf(" ");
			// Keeps only the first word, so "Fast Driver" becomes "Fast"; only the returned value
			// is cut, not the stored one. A leading space gives index 0, which fails the check, so
			// that name is returned unchanged.
			if (index > 0) {
				name = name.Substring (0,index);
			}

            return name;
        }
        set
        {
           MGData.setCell("player", 0, "player_name", value);
        }
    }

    public static bool NameIsset
    {
        // Each read of Name runs the full getter, including building and storing a fallback when
        // the cell is empty or "Anonymous"; it is read twice here.
        get { return Name != string.Empty && Name != "Anonymous"; }
    }

    public static bool ProfileIsCreated
    {
        get
        {
            // Uses 0 and 1 rather than the -1/1 encoding of the flags above; the setter does not
            // call Save.
            return ObscuredPrefs.GetInt("PLAYER_PROFILE_CREATED", 0) == 1;
        }
        set
        {
            ObscuredPrefs.SetInt("PLAYER_PROFILE_CREATED", value == false ? 0 : 1);
        }
    }

    public static int ProfileImageIndex
    {
        get
        {
            return ObscuredPrefs.GetInt("PLAYER_PROFILE_IMAGE_LOCAL_INDEX", -1);
        }
        set
        {
            ObscuredPrefs.SetInt("PLAYER_PROFILE_IMAGE_LOCAL_INDEX", value);
        }
    }

    public static string StrProfileImage
    {
        get
        {
            // When no image has been stored, the default string comes from GameManager.Singleton,
            // so that object must exist at that point.
            return ObscuredPrefs.GetString("PLAYER_PROFILE_IMAGE", GameManager.Singleton.strDefaultProfileImage);
        }
        set
        {
            ObscuredPrefs.SetString("PLAYER_PROFILE_IMAGE", value);
            ObscuredPrefs.Save();
        }
    }

    public static string URLProfileImage
    {
        get
        {
            return ObscuredPrefs.GetString("PLAYER_PROFILE_IMAGE_URL", string.Empty);
        }
        set
        {
            ObscuredPrefs.SetString("PLAYER_PROFILE_IMAGE_URL", value);
            ObscuredPrefs.Save();
        }
    }

    static string _profileImageName;
    public static string ProfileImageName
    {
        get { return _profileImageName; }
        set { _profileImageName = value; }
    }

    /// <summary>
    /// Cache of the decoded texture; once it is set, the getter returns it without rereading prefs.
    /// </summary>
    static Texture2D _profileImage = null;
    public static Texture2D T2DprofileImage
    {
        get
        {
            if (_profileImage != null)
                return _profileImage;

            string str = StrProfileImage;

            if (str == string.Empty)
                return null;

            // The stored string is the JSON form of the PNG byte array written by the setter, so
            // it is converted back to bytes before loading.
            byte[] data = JsonMapper.ToObject<byte[]>(str);

            // The 1x1 size is only a starting size, because Texture2D.LoadImage resizes the
            // texture to the image's dimensions.
            _profileImage = new Texture2D(1, 1);
            _profileImage.LoadImage(data);

            return _profileImage;
        }
        set
        {
            // Encodes the texture to PNG, serializes the bytes with JsonMapper and stores the text
            // through StrProfileImage, which saves. It then fills the cache so the getter can skip
            // decoding. The value must not be null, because it is encoded directly.
            byte[] encondedValue = value.EncodeToPNG();
            string encondedValueHex = JsonMapper.ToJson(encondedValue);
            StrProfileImage = encondedValueHex;
            _profileImage = value;
        }
    }

    public static Sprite SPProfileImage
    {
        get
        {
            Texture2D profileImage = T2DprofileImage;

            if (profileImage == null)
                return null;

            // Builds a new Sprite on every access, covering the whole texture with a centered
            // pivot; the sprite itself is not cached.
            return Sprite.Create(profileImage, new Rect(0, 0, profileImage.width, profileImage.height), new Vector2(0.5f, 0.5f));
        }
    }

	public static string ID 
	{
		get 
		{ 
			return SystemInfo.deviceUniqueIdentifier;
		}
	}

    public static string UniqueIdentifier
    {
        get
        {
            // "-1" marks that no identifier has been stored yet.
            string strUniqueIdentifier = ObscuredPrefs.GetString("Player_Unique_Identifier", "-1");
            if (strUniqueIdentifier == "-1")
            {
                DateTime currentDate = new DateTime();
                currentDate = System.DateTime.Now;

                // Joins the device identifier with the local year, month, day, hour and minute,
                // separated by underscores. Storing the result means every later read returns the
                // same value, even in a different minute.
                strUniqueIdentifier = ID + "_" + currentDate.Year + "_" + currentDate.Month + "_" + currentDate.Day + "_" + currentDate.Hour + "_" + currentDate.Minute;
                UniqueIdentifier = strUniqueIdentifier;
            }

            return strUniqueIdentifier;
        }
        set
        {
            ObscuredPrefs.SetString("Player_Unique_Identifier", value);
            ObscuredPrefs.Save();
        }
    }

    public static string FacebookID
    {
        get { return ObscuredPrefs.GetString("Player_facebookID", string.Empty); }
        set { Debug.Log("Setting FacebookID = " + value);
              ObscuredPrefs.SetString("Player_facebookID", value); ObscuredPrefs.Save(); }
    }

    public static string FacebookProfileImageURL
    {
        get { return ObscuredPrefs.GetString("Player_FacebookProfileImageURL", string.Empty); }
        set { ObscuredPrefs.SetString("Player_FacebookProfileImageURL", value); ObscuredPrefs.Save(); }
    }

    public static string FacebookName
    {
        get { return ObscuredPrefs.GetString("Player_FacebookName", string.Empty); }
        set { ObscuredPrefs.SetString("Player_FacebookName", value); ObscuredPrefs.Save(); }
    }

    public static string FacebookAzureProfileImageUrl
    {
        // Returns a file name built from UniqueIdentifier plus ".png"; the Facebook ID only
        // decides whether the result is empty.
        get { return FacebookID !=  string.Empty && FacebookID != null? (UniqueIdentifier + ".png") : string.Empty; }
    }

    public static bool FacebookIDIsset
    {
        get { return !string.IsNullOrEmpty(FacebookID); }
    }

    public static List<string> FacebookFriendsIDs
    {
        get
        {
            // Stored as a JSON array; a missing key parses as an empty list.
            List<string> IDs =  JsonMapper.ToObject<List<string>>(ObscuredPrefs.GetString("Player_FacebookFriendsIDs", "[]"));

            if (UnityEngine.Application.isEditor)
            {
                IDs.Add("100000000000001");
                IDs.Add("100000000000002");
                IDs.Add("100000000000003");
            }


            // The player's own Facebook ID is appended, as are the three fixed IDs in the Editor.
            // Assigning a list taken from this getter back to the property stores these additions
            // too.
            if (FacebookID != null && FacebookID != string.Empty)
                IDs.Add(FacebookID);

            return IDs;
        }
        set
        {
            ObscuredPrefs.SetString("Player_FacebookFriendsIDs", JsonMapper.ToJson(value));
            ObscuredPrefs.Save();
        }
    }

    public static int Level
    {
        // Parsed with int.Parse on every read, with "0" as the default; a non-numeric cell throws
        // FormatException. XP, Cash, Gold and TutorialStage follow the same pattern.
        get { return int.Parse(MGData.getCell("player", 0, "player_level", "0").value); }
        set { MGData.setCell("player", 0, "player_level", value.ToString()); }
    }

    public static int XP
    {
        get { return int.Parse(MGData.getCell("player", 0, "player_xp", "0").value); }
        set { MGData.setCell("player", 0, "player_xp", value.ToString()); }
    }

    public static int Cash
    {
        get { return int.Parse(MGData.getCell("player", 0, "player_cash", "0").value); }
        set { MGData.setCell("player", 0, "player_cash", value.ToString()); }
    }

    public static int Gold
    {
        get { return int.Parse(MGData.getCell("player", 0, "player_gold", "0").value); }
        set { MGData.setCell("player", 0, "player_gold", value.ToString()); }
    }

    public static int ResearchPoints
    {
        get { return ObscuredPrefs.GetInt("Research_Manager_Points",0); }
        set { 
            // Reads the old value before writing, so the change event is raised only when the
            // number actually differs. The setter does not call Save.
            int previous = ResearchPoints;
            ObscuredPrefs.SetInt("Research_Manager_Points", value);
            if (previous != value)
                Events.instance.Raise(new ResearchPointsChangedEvent());
        }
    }

    public static float GetFuel(float maxFuel)
    {
        // When no fuel has been stored, the caller's maxFuel is returned, so the first read gives
        // a full tank.
        return ObscuredPrefs.GetFloat("Player_Fuel", maxFuel);
    }

    public static void setFuel(float value , float minFuel , float maxFuel)
    {
        // Clamps into the range minFuel to maxFuel before storing, so setFuel(120, 0, 100) stores
        // 100.
        ObscuredPrefs.SetFloat("Player_Fuel", Mathf.Clamp(value , minFuel , maxFuel));
    }

    public static int TutorialStage
    {
        get { return int.Parse(MGData.getCell("player", 0, "player_tutorial", "0").value); }
        set { MGData.setCell("player", 0, "player_tutorial", value.ToString()); }
    }

    public static string DemoFlowStage
    {
        get { return MGData.getCell("player", 0, "player_demo", "").value; }
        set { MGData.setCell("player", 0, "player_demo", value); }
    }

    public static List<int> NitroGarage
    {
        get
        {
            List<int> ints = new List<int>();

            // The cell holds comma-separated integers. RemoveEmptyEntries drops blanks, so "3,,7"
            // gives [3, 7] and an empty cell gives an empty list; a non-numeric entry makes
            // int.Parse throw.
            var strArr = MGData.getCell("player", 0, "player_nitrogarage", "").value.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries);

            for (int i = 0; i < strArr.Length; i++)
            {
                ints.Add(int.Parse(strArr[i]));
            }
            return ints;
        }
        set
        {
            // Writes the list back as text such as "3,7"; an empty list becomes an empty string,
            // which reads back as an empty list.
            var garageString = String.Join(",", value.ConvertAll(i => i.ToString()).ToArray());
            MGData.setCell("player", 0, "player_nitrogarage", garageString);
        }
    }

    public static List<int> NitroCar
    {
        get
        {
            List<int> values = new List<int>();

            var strArr = MGData.getCell("player", 0, "player_nitrocar", "").value.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries);

            for (int i = 0; i < strArr.Length; i++)
            {
                values.Add(int.Parse(strArr[i]));
            }
            return values;
        }
        set
        {
            var carString = String.Join(",", value.ConvertAll(i => i.ToString()).ToArray());
            MGData.setCell("player", 0, "player_nitrocar", carString);
        }
    }

    public static bool JoystickControl
    {
        get
        {
            // The default "1" means enabled; any stored value other than "1" reads as false.
            return MGData.getCell("player", 0, "player_joystick", "1").value == "1";
        }
        set
        {
            MGData.setCell("player" , 0 , "player_joystick" , (value == false ? "0" : "1"));
        }
    }
}
