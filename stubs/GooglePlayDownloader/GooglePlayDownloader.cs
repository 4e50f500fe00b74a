// Stand-in for Google Play's OBB downloader plugin for Unity (GooglePlayDownloader) as the game calls it.
// This host is not an Android device: the package name comes from Application.identifier, the version code
// from Application.version when it is a whole number (else 0), the expansion folder is
// <persistentDataPath>/Android/obb/<package>, and the main OBB is there only if its file exists.
using System.IO;
using UnityEngine;

public static class GooglePlayDownloader
{
	public static string obb_package;
	public static int obb_version;

	public static bool RunningOnAndroid()
	{
		return Application.platform == RuntimePlatform.Android;
	}

	public static void populateOBBData()
	{
		obb_package = Application.identifier;
		int.TryParse(Application.version, out obb_version);
	}

	/// <summary>The folder expansion files go to, made if missing; null if it cannot be made.</summary>
	public static string GetExpansionFilePath()
	{
		populateOBBData();
		try
		{
			string path = Path.Combine(Application.persistentDataPath, "Android", "obb", obb_package);
			Directory.CreateDirectory(path);
			return path;
		}
		catch (IOException)
		{
			return null;
		}
		catch (System.UnauthorizedAccessException)
		{
			return null;
		}
	}

	/// <summary>The main OBB file in expansionFilePath if it is there, else null.</summary>
	public static string GetMainOBBPath(string expansionFilePath)
	{
		populateOBBData();
		if (expansionFilePath == null) return null;
		string main = expansionFilePath + "/main." + obb_version + "." + obb_package + ".obb";
		return File.Exists(main) ? main : null;
	}
}
