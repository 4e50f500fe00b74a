using CodeStage.AntiCheat.ObscuredTypes;

// The player's PVP settings, kept in ObscuredPrefs like PlayerLocalData (LocalDataManager.cs).
public class PVPLocalData
{
    public enum PVPMode
    {
        CASUAL,
        SEASON,
        EVENT
    }

    public static PVPMode PVPSelectedMode
    {
        get { return (PVPMode)ObscuredPrefs.GetInt("PVPLocalData_PVPSelectedMode", (int)PVPMode.CASUAL); }
        set { ObscuredPrefs.SetInt("PVPLocalData_PVPSelectedMode", (int)value); ObscuredPrefs.Save(); }
    }

    // -1 = not chosen yet (AsyncManager then starts at its minimum)
    public static float Casual_MaxSpeedRangePosition
    {
        get { return ObscuredPrefs.GetFloat("PVPLocalData_Casual_MaxSpeedRangePosition", -1); }
        set { ObscuredPrefs.SetFloat("PVPLocalData_Casual_MaxSpeedRangePosition", value); }
    }

    public static float Season_MaxSpeedRangePosition
    {
        get { return ObscuredPrefs.GetFloat("PVPLocalData_Season_MaxSpeedRangePosition", -1); }
        set { ObscuredPrefs.SetFloat("PVPLocalData_Season_MaxSpeedRangePosition", value); }
    }

    public static float Casual_PreviousMaxSpeed
    {
        get { return ObscuredPrefs.GetFloat("PVPLocalData_Casual_PreviousMaxSpeed", 0); }
        set { ObscuredPrefs.SetFloat("PVPLocalData_Casual_PreviousMaxSpeed", value); }
    }

    public static float Season_PreviousMaxSpeed
    {
        get { return ObscuredPrefs.GetFloat("PVPLocalData_Season_PreviousMaxSpeed", 0); }
        set { ObscuredPrefs.SetFloat("PVPLocalData_Season_PreviousMaxSpeed", value); }
    }

    public static bool Season_CanGetReward
    {
        get { return ObscuredPrefs.GetInt("PVPLocalData_Season_CanGetReward", 0) == 1; }
        set { ObscuredPrefs.SetInt("PVPLocalData_Season_CanGetReward", value ? 1 : 0); ObscuredPrefs.Save(); }
    }

    public static Car.Tier Season_SelectedCarTier
    {
        get { return (Car.Tier)ObscuredPrefs.GetInt("PVPLocalData_Season_SelectedCarTier", (int)Car.Tier.T1); }
        set { ObscuredPrefs.SetInt("PVPLocalData_Season_SelectedCarTier", (int)value); ObscuredPrefs.Save(); }
    }

    public static int Season_Selected_PVPSeasonRank_Index
    {
        get { return ObscuredPrefs.GetInt("PVPLocalData_Season_Selected_PVPSeasonRank_Index", 0); }
        set { ObscuredPrefs.SetInt("PVPLocalData_Season_Selected_PVPSeasonRank_Index", value); ObscuredPrefs.Save(); }
    }

    public static int Get_Season_PVPSeasonRank_Position(string rankName)
    {
        return ObscuredPrefs.GetInt("PVPLocalData_Season_PVPSeasonRank_Position_" + rankName, 0);
    }

    public static void Set_Season_PVPSeasonRank_Position(string rankName, int value)
    {
        ObscuredPrefs.SetInt("PVPLocalData_Season_PVPSeasonRank_Position_" + rankName, value);
        ObscuredPrefs.Save();
    }
}
