/*
 * Builds the upload payload for a finished race from a RaceData. It holds a summary carrying only
 * the finish time, and a ServerRaceData with nitro, start value, car name, component levels and
 * gear shifts. This constructor leaves opponentId and opponentRaceId at zero.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class ServerRaceDataPackage
{
    public RaceDataSummary raceData;
    public ServerRaceData userRaceData;
    public int opponentId;
    public int opponentRaceId;

    /// <summary>
    /// Parameterless constructor for creating an empty package, such as when deserializing.
    /// </summary>
    public ServerRaceDataPackage() { }

    public ServerRaceDataPackage(RaceData data)
    {
        RaceDataSummary rds = new RaceDataSummary();

        rds.userTime = data.finishTime;
        UnityEngine.Debug.Log("rd.userTime:" + rds.userTime + " | | " + data.finishTime);

        raceData = rds;

        ServerRaceData usr = new ServerRaceData();
        usr.nitroLevel = data.nitroLevel;
        usr.nitroTime = data.nitroUsedTime;
        UnityEngine.Debug.Log("ud.nitroTime:" + usr.nitroTime + " | | " + data.nitroUsedTime);
        usr.startValue = toMic(data.startTachometerPosition);
        UnityEngine.Debug.Log("ud.startValue:" + usr.startValue + " | | " + data.startTachometerPosition);

        usr.carName = data.carName;

        // Slots 0, 1, 2, 4 and 7 are sent; slot 3 is not, and toRaceData restores it as -1.
        usr.carEngine = data.carData.componentUpgrades[0].upgradedIndex;
        usr.carTurbo = data.carData.componentUpgrades[1].upgradedIndex;
        usr.carIntake = data.carData.componentUpgrades[2].upgradedIndex;
        usr.carWeigth = data.carData.componentUpgrades[4].upgradedIndex;
        usr.carWheels = data.carData.componentUpgrades[7].upgradedIndex;
        usr.gears = new List<ServerIntKeyValue>();
        foreach (var gr in data.gearRecord)
        {
            usr.gears.Add(new ServerIntKeyValue(gr.time, gr.gear));
            UnityEngine.Debug.Log("Save: " + gr.time + " : " + gr.gear);
        }

        userRaceData = usr;
    }

    /// <summary>
    /// Scales by one million and rounds to an integer, e.g. 0.75 becomes 750000; toSec in
    /// ServerRaceData reverses this.
    /// </summary>
    public int toMic(float f)
    {
        return (int)Math.Round((double)(f * 1000000), 0);
    }

    /// <summary>
    /// Same as toMic with a factor of 1000, e.g. 2.5 becomes 2500.
    /// </summary>
    public int toMs(float f)
    {
        return (int)Math.Round((double)(f * 1000), 0);
    }

}
