/*
 * Plain serializable data records for race results exchanged with the server.
 */
using System;


[Serializable]
public class ServerIntKeyValue
{
    /// <summary>
    /// One gear shift: key holds the time and value the gear, as written by ServerRaceDataPackage
    /// and read by toRaceData.
    /// </summary>
    public float key;
    public int value;

    public ServerIntKeyValue() { }
    public ServerIntKeyValue(float key,int value)
    {
        this.key = key;
        this.value = value;
    }

}


[Serializable]
public class RaceDataSummary
{
    public int id;
    public string raceTs;
    public int userId;
    public int opponentId;
    public int type;
    public float userTime;
    public float opponentTime;
    public int respectResult;
    public int cashResult;

    public string playerName;
    public string playerGang;
    public int playerGangSymbol;
    public int playerGangId;
    public int playerRespect;
    public string playerCar;

    public string opponentName;
    public string opponentGang;
    public int opponentGangSymbol;
    public int opponentGangId;
    public int opponentRespect;
    public string opponentCar;

    public string win;
    public string currentName;
    public string userName;

    public int winCash;
    public int loseCash;
    public int respect;

}
