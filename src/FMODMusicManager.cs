using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// The music switch, twin of FMODManager.IsSFXEnabled. Kept in ObscuredPrefs under MusicManager's key
/// "MusicEnabled" (1 on, -1 off, unset on), and handed to the scene's MusicManager when there is one.
/// </summary>
public static class FMODMusicManager
{
	private const string musicEnabledKey = "MusicEnabled";

	public static bool IsMusicEnabled
	{
		get { return ObscuredPrefs.GetInt(musicEnabledKey, 0) != -1; }
		set
		{
			ObscuredPrefs.SetInt(musicEnabledKey, value ? 1 : -1);
			if (MusicManager.Singleton != null) MusicManager.Singleton.isOn = value;
		}
	}
}
