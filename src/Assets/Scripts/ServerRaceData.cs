/*
 * Server race record that extends the summary with car setup, start and nitro values and gear
 * shifts, and converts itself back into a RaceData. It is the inverse of the ServerRaceDataPackage
 * constructor: startValue comes back from millionths, and each gear pair's key and value become
 * time and gear.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class ServerRaceData : RaceDataSummary
{
    public string carName;
    public int carEngine;
    public int carTurbo;
    public int carIntake;
    public int carWeigth;
    public int carWheels;
    public int startValue;
    public float nitroTime;
    public int nitroLevel;


    public int raceId;
    public List<ServerIntKeyValue> gears;



    public RaceData toRaceData()
    {
        RaceData rd = new RaceData();

        // Turns the stored millionths back into a float rounded to 3 decimals, e.g. 1234567
        // becomes 1.235.
        rd.startTachometerPosition = toSec(startValue, 3);
        
        UnityEngine.Debug.Log("rd.startTachometerPosition:" + rd.startTachometerPosition + " | | " + startValue);
        rd.nitroLevel = nitroLevel;
        rd.nitroUsedTime = nitroTime;
        UnityEngine.Debug.Log("rd.nitroUsedTime:" + rd.nitroUsedTime + " | | " + nitroTime);

        rd.finishTime = userTime;

        if (opponentGang != null && opponentGang != string.Empty)
            rd.gangSymbol = opponentGangSymbol;
        
        rd.carName = carName;

        // new CarData() must supply at least eight componentUpgrades entries. Slot 3 is always set
        // to -1 since no value for it is stored, and slots 5 and 6 keep their defaults.
        rd.carData = new CarData();
        rd.carData.componentUpgrades[0].upgradedIndex = carEngine;
        rd.carData.componentUpgrades[1].upgradedIndex = carTurbo;
        rd.carData.componentUpgrades[2].upgradedIndex = carIntake;
        rd.carData.componentUpgrades[3].upgradedIndex = -1;//carExhaust
        rd.carData.componentUpgrades[4].upgradedIndex = carWeigth;
        rd.carData.componentUpgrades[7].upgradedIndex = carWheels;

        rd.gearRecord = new List<GearRecord>();

        rd.raceId = id;
        rd.userId = this.userId;

        // gears must not be null here, or the loop throws.
        foreach (var skp in gears)
        {

            GearRecord gr = new GearRecord();
            gr.gear = skp.value;
            gr.time = skp.key;
            rd.gearRecord.Add(gr);
            UnityEngine.Debug.Log("Load: " + gr.time + " : " + gr.gear);
        }

        return rd;

    }

    float toSec(int i, int _decimal=6)
    {
        // The division happens in float before rounding, so precision is limited to about seven
        // significant digits.
        return (float)Math.Round((decimal)(i / 1000000f), _decimal);
    }






}
