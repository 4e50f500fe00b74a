/*
 * Keeps one race result in persistent storage until the server accepts it. setRaceData serialises
 * the package as JSON into a single table cell. Each frame, replicatRaceData reads that cell and,
 * if it is non-empty, hands the package to RaceServerHandler.RecordRace. A successful upload
 * clears the cell, while a failed one reopens checking so the same package is sent again next
 * frame.
 */
using UnityEngine;
using LitJson;

public class ServerReplicator : MonoBehaviour {
    public static ServerReplicator Singleton { get; private set; }
    RaceServerHandler raceServerHandler;
    bool _canCheckRaceData = true;
    string RDP_Table_Name = "RDP_Table";
    string RDP_Table_Field_Name = "rdp";

    void Awake()
    {
        Singleton = this;
    }

	// Use this for initialization
	void Start () {
        raceServerHandler = (RaceServerHandler)FindObjectOfType(typeof(RaceServerHandler));
	}
	
	// Update is called once per frame
	void Update () {
        replicatRaceData();
	}

    public static void SetRaceData(ServerRaceDataPackage rdp)
    {
        // Requires an instance to have run Awake; otherwise Singleton is null.
        Singleton.setRaceData(rdp);
    }

    public void setRaceData(ServerRaceDataPackage rdp)
    {
        rdp.raceData.userTime = -1f;
        rdp.raceData.type = 1;
        MGData.setCell(RDP_Table_Name, 0, RDP_Table_Field_Name, JsonMapper.ToJson(rdp));
        _canCheckRaceData = true;
    }

    public void clearRaceData()
    {
        MGData.setCell(RDP_Table_Name, 0, RDP_Table_Field_Name, string.Empty);
    }

    public void replicatRaceData()
    {
        if (!_canCheckRaceData)
            return;

        var json = MGData.getCell(RDP_Table_Name, 0, RDP_Table_Field_Name, string.Empty).value;
        if ( json != string.Empty)
        {
            Debug.Log(json);
            ServerRaceDataPackage rdp = JsonMapper.ToObject<ServerRaceDataPackage>(json);
            if (rdp != null && raceServerHandler)
            {
                // Checking stays closed until the callback, so only one upload is ever in flight.
                _canCheckRaceData = false;
                raceServerHandler.RecordRace(rdp, raceDataAdded);
            }
        }
    }

    void raceDataAdded(WWW www)
    {
        _canCheckRaceData = true;
        if (www.error != null)
        {
            Debug.LogError(www.error);
            return;
        }

        // After a success, checking stays closed until setRaceData stores a new package.
        _canCheckRaceData = false;
        clearRaceData();
    }
}
