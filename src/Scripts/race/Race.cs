/*
 * Defines the per-race record: the car, finish time, nitro use and a list of timed gear changes,
 * with helpers to add, remove and look up gear records; Race is an empty component.
 */
using UnityEngine;

using System.Collections.Generic;

public class Race:MonoBehaviour
{
}


[System.Serializable]
public class RaceData
{
    public List<GearRecord> gearRecord = new List<GearRecord>();
    public string carName;
    /// <summary>
    /// -1 marks a value that has not been set yet.
    /// </summary>
    public float finishTime = -1;
    public float startTachometerPosition = -1;
    public float nitroUsedTime = -1;
    public int nitroLevel = -1;
    public int userId, raceId;
    public int gangSymbol = -1;
    public CarData carData = new CarData();

    public void addGearRecord(float _time, int _gear)
    {
        Debug.Log("record : " + _time + " gear: " + _gear);
        GearRecord record = new GearRecord();
        record.time = _time;
        record.gear = _gear;
        gearRecord.Add(record);
    }

    public void removeGearRecord(GearRecord _item)
    {
        gearRecord.Remove(_item);
    }

    /// <summary>
    /// Uses exact float equality, so only a time stored exactly as given matches.
    /// </summary>
    public bool contains(float _time)
    {
        foreach (GearRecord item in gearRecord)
        {
            if (item.time == _time)
                return true;
        }
        return false;
    }

    public bool contains(int _gear)
    {
        foreach (GearRecord item in gearRecord)
        {
            if (item.gear == _gear)
                return true;
        }
        return false;
    }
}

public class GearRecord
{
    public float time;
    public int gear = 1;
}
