/*
 * Creates fake player profiles and race records and sends them to the web API through
 * AzureWebAppApiManager when the scene starts. For each profile it adds a player entry, then
 * samples PVP levels and the for-sale cars whose default top speed fits each level. For each
 * chosen pair it builds a race record, from stock car values or from randomly picked components,
 * and uploads it with the leaderboard and best-car entries derived from it. The raceData field is
 * shared: both generator methods assign and return it, and generateProfiles overwrites it for
 * every car. The upload callbacks only log what they receive.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using ZalreLia.Utilities;
using Newtonsoft.Json;
using System;

public class ProfileGenerator : MonoBehaviour
{
    WARaceRecordData raceData;
    int startID;
    /// <summary>
    /// Uses stock values with a fixed 0.5 speed percent and the minimum nitro capacity instead of
    /// random components.
    /// </summary>
    public bool generatOnlyRacesWithoutUpgradedCars = false;

    /// <summary>
    /// Each index also reads names[index], so this must stay below the size of the names list.
    /// </summary>
    public int profileCount = 208;

    /// <summary>
    /// Bounds of the generated finish time; higher speed percents give times nearer finishTimeMin.
    /// </summary>
    public float finishTimeMax = 100;
    public float finishTimeMin = 40;

    /// <summary>
    /// Exclusive upper bound of an integer Random.Range, so 2 yields 0 or 1 nitro uses.
    /// </summary>
    public int nitroMaxCountPerRace = 2;
    /// <summary>
    /// Integer Random.Range never returns its maximum, so capacities run from 20 to 49 with these
    /// defaults.
    /// </summary>
    public int nitroMaxCapacity = 50;
    public int nitroMinCapacity = 20;

    public bool ignoreImageSaveToDatabase = true;

    /// <summary>
    /// createPlayers controls player uploads; createData controls race, leaderboard and car
    /// uploads, and when it is false each car is only logged.
    /// </summary>
    public bool createPlayers = true;
    public bool createData = true;

    /// <summary>
    /// When on, each level is kept with a 1 in 5 chance and each car with a 1 in 2 chance, drawn
    /// again for every profile.
    /// </summary>
    public bool randomLevelsPerPlayer = true;
    public bool randomCarsPerPlayer = true;

    /// <summary>
    /// Names for generated players, taken in order by profile index.
    /// </summary>
    public List<string> names = new List<string> {
        //Male
        "Abner",
        "Alistair",
        "Aloysius",
        "Ambrose",
        "Amias",
        "Angus",
        "Archibald",
        "Archie",
        "Balthazar",
        "Barnaby",
        "Bartholomew",
        "Basil",
        "Benedict",
        "Bernard",
        "Boaz",
        "Boris",
        "Caesar",
        "Casper",
        "Caspian",
        "Cato",
        "Chester",
        "Clarence",
        "Claude",
        "Clifford",
        "Clyde",
        "Conan",
        "Constantine",
        "Cornelius",
        "Cosmo",
        "Dashiell",
        "Eamon",
        "Edmond",
        "Edmund",
        "Enoch",
        "Ephraim",
        "Esau",
        "Ewan",
        "Finnian",
        "Floyd",
        "Glen",
        "Glenn",
        "Gray",
        "Guy",
        "Harris",
        "Herbert",
        "Hercules",
        "Homer",
        "Horace",
        "Horatio",
        "Hubert",
        "Humphrey",
        "Ignatius",
        "Ira",
        "Jupiter",
        "Kermit",
        "Lazarus",
        "Leander",
        "Lev",
        "Linus",
        "Lloyd",
        "Lucius",
        "Luther",
        "Magnus",
        "Mahlon",
        "Mercury",
        "Monroe",
        "Montgomery",
        "Mordecai",
        "Mordechai",
        "Morris",
        "Nigel",
        "Norman",
        "Obadiah",
        "Oberon",
        "Octavio",
        "Octavius",
        "Odysseus",
        "Orson",
        "Osias",
        "Otis",
        "Ozias",
        "Peregrine",
        "Phineas",
        "Ralph",
        "Randolph",
        "Remus",
        "Robin",
        "Romulus",
        "Roscoe",
        "Rudolph",
        "Rufus",
        "Rupert",
        "Sampson",
        "Shephard",
        "Shepherd",
        "Sherman",
        "Stellan",
        "Sylvester",
        "Thor",
        "Ulysses",
        "Urban",
        "Valentine",
        "Vladimir",
        "Waldo",
        "Wallace",
        "Wolfgang",
        "Woodrow",
        "Zacharias",

        //Female
        "Agatha",
        "Agnes",
        "Annette",
        "Antonia",
        "Ariadne",
        "Astrid",
        "Bernadette",
        "Betty",
        "Blanche",
        "Carol",
        "Cecily",
        "Cleo",
        "Clio",
        "Constance",
        "Cornelia",
        "Cosima",
        "Deirdra",
        "Delia",
        "Diane",
        "Dinah",
        "Dominique",
        "Edna",
        "Ethel",
        "Eulalia",
        "Flora",
        "Florence",
        "Gail",
        "Gertrude",
        "Gillian",
        "Gretchen",
        "Guinevere",
        "Harriet",
        "Henrietta",
        "Hermione",
        "Hero",
        "Hilary",
        "Hillary",
        "Honor",
        "Imogen",
        "India",
        "Isadora",
        "Janet",
        "Jean",
        "Jemima",
        "Jessamine",
        "Jill",
        "Joan",
        "Justine",
        "Keturah",
        "Lavinia",
        "Liv",
        "Lois",
        "Louise",
        "Lucinda",
        "Lucretia",
        "Magdelene",
        "Marcella",
        "Margo",
        "Marian",
        "Marion",
        "Maura",
        "Maureen",
        "May",
        "Melinda",
        "Mildred",
        "Millicent",
        "Minerva",
        "Norma",
        "Octavia",
        "Olympia",
        "Ophelia",
        "Pamela",
        "Petal",
        "Phaedra",
        "Phyllis",
        "Pilar",
        "Polly",
        "Portia",
        "Prudence",
        "Ramona",
        "Roberta",
        "Robin",
        "Rosalind",
        "Roxanne",
        "Sally",
        "Sheila",
        "Susanna",
        "Susannah",
        "Suzanne",
        "Sybil",
        "Tamara",
        "Theodora",
        "Theresa",
        "Winifred",

        //Armenians
        "Sona",
        "Andok",
        "Zareh",
        "Ani",
        "Silva",
        "Gor",
    };

    void Start()
    {
        generateProfiles();
    }

    void generateProfiles()
    {
        // Without a network connection nothing is generated; otherwise every request is issued
        // inside this single call from Start.
        if(!Util.IsNetworkAvailable())
            return;
        
        for (int i = 0; i < profileCount; ++i)
        {
            // startID is never assigned in this class, so identifiers run GEN_0, GEN_1 and so on;
            // the same identifier links a player entry to its race, leaderboard and car entries.
            string uniqueIdentifier = ("GEN_" + (startID + i));

            if (createPlayers)
            {
                AddPlayerData(uniqueIdentifier, i);
            }

            foreach (LevelData levelData in LevelManager.Singleton.getPVPLevels())
            {
                if (randomLevelsPerPlayer
                 && UnityEngine.Random.Range(0, 5) != 0)
                {
                    continue;
                }

                // Only for-sale cars whose default top speed lies inside the level's PVP speed
                // band, both ends included.
                PlayerCarHolder[] cars = getCarsByLevelData(levelData);

                foreach (PlayerCarHolder pc in cars)
                {
                    if (randomCarsPerPlayer
                     && UnityEngine.Random.Range(0, 2) != 0)
                    {
                        continue;
                    }

                    if (generatOnlyRacesWithoutUpgradedCars)
                    {
                        raceData = generatRaceRecordDataByCar(pc, uniqueIdentifier, levelData.ID);
                    }
                    else
                    {
                        raceData = generatRaceRecordDataRandomByCar(pc, uniqueIdentifier, levelData.ID);
                    }

                    if (createData)
                    {
                        AddRaceData(raceData);
                        // Leaderboard and car entries are derived from the record just built, so
                        // they share its identifier and values.
                        AddLeaderboardData(raceData.getLeaderboardData(uniqueIdentifier, pc));
                        AddCarData(raceData.getPlayerBestCarData(uniqueIdentifier, pc));
                    }
                    else
                    {
                        Debug.LogError("car: tier" + pc.patternInstance.tier);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Builds a best-car entry from the holder's pattern instance: tier, display name and power.
    /// </summary>
    public WAPlayerBestCarData getPlayerBestCarData(string uniqueIdentifier, PlayerCarHolder ph)
    {
        WAPlayerBestCarData newData = new WAPlayerBestCarData();
        newData.uniqueIdentifier = uniqueIdentifier;
        newData.carTier = ph.patternInstance.tier.ToString();
        newData.carName = ph.patternInstance.displayName;
        newData.carPower = ph.patternInstance.getHP();
        return newData;
    }

    /// <summary>
    /// Builds a record from the car pattern's base values, with random nitro use, average speed and
    /// finish time.
    /// </summary>
    public WARaceRecordData generatRaceRecordDataByCar(PlayerCarHolder car, string uniqueIdentifier, string levelID)
    {
        raceData = new WARaceRecordData();
        raceData.uniqueIdentifier = uniqueIdentifier;
        raceData.levelID = levelID;

        raceData.carName = car.pattern.fullName;
        raceData.carTier = car.pattern.tier.ToString();
        raceData.carPower = car.pattern.getHP();
        raceData.carGrip = car.pattern.getGrip(0);
        raceData.carFriction = car.pattern.getGripFriction();
        raceData.motorMax = car.pattern.getEngineMotorMax(0);
        raceData.maxSpeed = car.pattern.getEngineMaxSpeed(10f);
        raceData.mass = car.pattern.mass;

        CarSkin skin = car.pattern.getRandomCarSkin();
        raceData.carSkinId = ((skin != null) ? skin.id : string.Empty);

        // From 0 to nitroMaxCountPerRace - 1 uses; at 0 the nitro loop is skipped, which also
        // avoids dividing by nitroCount.
        int nitroCount = UnityEngine.Random.Range(0, nitroMaxCountPerRace);

        float averageSpeedPercent = UnityEngine.Random.Range(0.5f, 0.8f);

        if (generatOnlyRacesWithoutUpgradedCars)
        {
            averageSpeedPercent = 0.5f;
        }

        // For example, maxSpeed 60 at 0.5 gives an average speed of 30.
        raceData.averageSpeed = raceData.maxSpeed * averageSpeedPercent;

        // Subtracting the mapped value from max plus min reverses it: with the defaults, a mapped
        // 40 gives 100 and a mapped 100 gives 40, so a higher speed percent means a shorter time.
        raceData.finishTime = finishTimeMax + finishTimeMin - Calculator.Map(averageSpeedPercent, 0.5f, 0.8f, finishTimeMin, finishTimeMax);

        // The first nitro comes after this offset, and each one adds 70 to 100 percent of
        // finishTime / nitroCount; with finishTime 70 and one use, it starts between 59 and 80.
        float startTime = 10f;

        for (int i = 0; i < nitroCount; ++i)
        {
            NitroData nitroData = new NitroData();

            nitroData.capacity = UnityEngine.Random.Range(nitroMinCapacity, nitroMaxCapacity);

            if (generatOnlyRacesWithoutUpgradedCars)
            {
                nitroData.capacity = nitroMinCapacity;
            }

            startTime = (startTime + ((raceData.finishTime / nitroCount) * (UnityEngine.Random.Range(0.7f, 1f))));

            nitroData.startTime = startTime;
            nitroData.properties = car.pattern.getNitroProperties(0);

            raceData.addNitro(nitroData, true);
        }

        raceData.saveToJson();

        // A key such as 60_0.8_1.2_CarName_Level1; the floats are formatted with the current
        // culture.
        raceData.filterID = raceData.maxSpeed
                          + "_" + raceData.carFriction
                          + "_" + raceData.carGrip
                          + "_" + raceData.carName
                          + "_" + raceData.levelID;

        return raceData;
    }

    /// <summary>
    /// Builds a record from randomly chosen grip, engine and nitro components; each pick reports a
    /// percentage through its ref argument, and those percentages feed the average speed.
    /// </summary>
    public WARaceRecordData generatRaceRecordDataRandomByCar(PlayerCarHolder car, string uniqueIdentifier, string levelID)
    {
        raceData = new WARaceRecordData();
        raceData.uniqueIdentifier = uniqueIdentifier;
        raceData.levelID = levelID;

        raceData.carName = car.pattern.fullName;
        raceData.carTier = car.pattern.tier.ToString();

        float gripPercentage = 0;
        CarComponent component;
        // component is reused for every pick, so after the nitro pick below it holds the nitro
        // component whose properties all nitro uses share.
        component = car.pattern.getRandomGripComponent(ref gripPercentage);
        raceData.carGrip = component.grip;
        raceData.carFriction = component.friction; ;

        float motMaxPercentage = 0;
        component = car.pattern.getRandomEngineMotorMaxComponent(ref motMaxPercentage);
        raceData.motorMax = component.motorMax;

        float maxSpeedPercentage = 0;
        component = car.pattern.getRandomEngineMaxSpeedComponent(ref maxSpeedPercentage);
        raceData.maxSpeed = component.maxSpeed;
        raceData.mass = car.pattern.mass;

        CarSkin skin = car.pattern.getRandomCarSkin();
        raceData.carSkinId = ((skin != null) ? skin.id : string.Empty);

        int nitroCount = UnityEngine.Random.Range(0, nitroMaxCountPerRace);

        float nitroPercentage = 0;
        component = car.pattern.getRandomNitroPropertiesComponent(ref nitroPercentage);

        // The mean of the four percentages is mapped from 0 to 1 onto 0.6 to 0.9; finishTime maps
        // from the same band, so its reversal lines up.
        float averageSpeedPercent = Calculator.Map((nitroPercentage + maxSpeedPercentage + motMaxPercentage + gripPercentage) / 4, 0, 1, 0.6f, 0.9f);
        raceData.averageSpeed = raceData.maxSpeed * averageSpeedPercent;

        raceData.finishTime = finishTimeMax + finishTimeMin - Calculator.Map(averageSpeedPercent, 0.6f, 0.9f, finishTimeMin, finishTimeMax);

        NitroProperties properties = component.nitroProperties;

        float startTime = 10f;

        for (int i = 0; i < nitroCount; ++i)
        {
            NitroData nitroData = new NitroData();

            nitroData.capacity = UnityEngine.Random.Range(nitroMinCapacity, nitroMaxCapacity);

            startTime = (startTime + ((raceData.finishTime / nitroCount) * (UnityEngine.Random.Range(0.7f, 1f))));

            nitroData.startTime = startTime;
            nitroData.properties = properties;

            raceData.addNitro(nitroData, true);
        }

        raceData.saveToJson();

        // Power is computed from the picked values and the picked nitro duration, not read from
        // the pattern.
        raceData.carPower = car.pattern.calcHP(raceData.mass,
                                                raceData.maxSpeed,
                                                raceData.motorMax,
                                                raceData.carGrip,
                                                raceData.carFriction,
                                                properties.duration);

        raceData.filterID = raceData.maxSpeed
                          + "_" + raceData.carFriction
                          + "_" + raceData.carGrip
                          + "_" + raceData.carName
                          + "_" + raceData.levelID;

        // Written with Debug.LogError, so every generated record shows as an error entry in the
        // console.
        Debug.LogError(raceData.filterID + " : " + raceData.maxSpeed + " : " + raceData.averageSpeed + " : randomAverageSpeedPercent: " + averageSpeedPercent);

        return raceData;
    }

    /// <summary>
    /// Player entries start with zero currency and an empty Facebook id; the image name comes from
    /// GameManager for the same index.
    /// </summary>
    public void AddPlayerData(string uniqueIdentifier, int index)
    {
        WAPlayerData data = new WAPlayerData();

        data.name = names[index];
        data.uniqueIdentifier = uniqueIdentifier;
        data.cash = 0;
        data.gold = 0;
        data.researchPoints = 0;
        data.profileImage = GameManager.Singleton.getFakeProfileImageNameByIndex(index);
        data.facebookId = string.Empty;

        Debug.Log("AddPlayerData " + JsonConvert.SerializeObject(data));
        AzureWebAppApiManager.Singleton.AddPlayerData(data, OutputPlayerData<WAPlayerData>);
    }

    public void AddRaceData(WARaceRecordData raceData)
    {
        AzureWebAppApiManager.Singleton.AddRaceData(raceData, OutputRaceData<WARaceRecordData>);
    }

    public void AddLeaderboardData(WALeaderboardData leaderboardData)
    {
        Debug.Log("AddLeaderboardData " + JsonConvert.SerializeObject(leaderboardData));
        AzureWebAppApiManager.Singleton.AddLeaderboardData(leaderboardData, OutputLeaderboardData<WALeaderboardData>);
    }

    public void AddCarData(WAPlayerBestCarData carData)
    {
        AzureWebAppApiManager.Singleton.AddCarData(carData, OutputCarData<WAPlayerBestCarData>);
    }

    PlayerCarHolder[] getCarsByLevelData(LevelData _levelData)
    {
        List<PlayerCarHolder> pcList = new List<PlayerCarHolder>();

        foreach (PlayerCarHolder pc in GameManager.Player.carCollection.holders)
        {
            if(!pc.isForSale)
            {
                continue;
            }

            float maxSpeed = pc.pattern.getEngineDefaultMaxSpeed(10f);

            if (maxSpeed >= _levelData.pvpMinSpeed
             && maxSpeed <= _levelData.pvpMaxSpeed)
            {
                pcList.Add(pc);
            }
        }

        return pcList.ToArray();
    }

    PlayerCarHolder getRandomCar()
    {
        // Integer Random.Range excludes its maximum, so the index drawn runs from 0 to Count - 2.
        return GameManager.Player.carCollection.holders[UnityEngine.Random.Range(0, GameManager.Player.carCollection.holders.Count - 1)];
    }

    FileInfo[] _fileInfos = new FileInfo[0];
    /// <summary>
    /// Scans Profile_Images under the data path for PNG files on first use; an empty result is not
    /// cached, so a folder without PNGs is scanned again on every access.
    /// </summary>
    FileInfo[] fileInfos
    {
        get
        {
            if (_fileInfos.Length == 0)
            {
                DirectoryInfo info = new DirectoryInfo(Application.dataPath + "/Tools/Internal/Profile_Images");
                _fileInfos = info.GetFiles("*.png");
            }
            return _fileInfos;
        }
    }

    Texture2D getProfileImage(int index)
    {
        // Null when the index is past the end of the PNG list.
        if (index < fileInfos.Length)
        {
            return LoadPNG(fileInfos[index].FullName);
        }
        return null;
    }

    /// <summary>
    /// The file name without .png, or Racer-N when no file exists for that index, for example
    /// Racer-7.
    /// </summary>
    string getName(int index)
    {
        if (index < fileInfos.Length)
        {
            return fileInfos[index].Name.Replace(".png", string.Empty);
        }
        return "Racer-" + index;
    }

    /// <summary>
    /// Source: http://answers.unity3d.com/questions/548027/loading-texture-at-runtime-using-file-path.html
    /// </summary>
    public static Texture2D LoadPNG(string filePath)
    {
        // Stays null when no file exists at the path.
        Texture2D tex = null;

        if (File.Exists(filePath))
        {
            byte[] fileData = File.ReadAllBytes(filePath);
            tex = new Texture2D(2, 2);
            tex.LoadImage(fileData); //..this will auto-resize the texture dimensions.
        }

        return tex;
    }

    /// <summary>
    /// Each upload callback logs only its data argument, serialized as JSON.
    /// </summary>
    void OutputRaceData<T>(T data, string error)
    {
        Debug.Log("OutputRaceData " + JsonConvert.SerializeObject(data));
    }

    void OutputLeaderboardData<T>(T data, string error)
    {
        Debug.Log("OutputLeaderboardData " + JsonConvert.SerializeObject(data));
    }

    void OutputCarData<T>(T data, string error)
    {
        Debug.Log("OutputCarData " + JsonConvert.SerializeObject(data));
    }
    void OutputPlayerData<T>(T data, string error)
    {
        Debug.Log("OutputPlayerData " + JsonConvert.SerializeObject(data));
    }
}
