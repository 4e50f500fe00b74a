using UnityEngine;

/// <summary>
/// Facebook helpers: the profile picture URL of a Facebook user, made from pictureUrlFormat (the scene sets
/// the picture service's address; empty, no URL is made).
/// </summary>
public class FBHelper : MonoBehaviour
{
	public static FBHelper Singleton { get; private set; }

	public string pictureUrlFormat = string.Empty;

	void Awake()
	{
		Singleton = this;
	}

	public void getFacebookImageURLByUserId(string userId, System.Action<string> callback)
	{
		string url = pictureUrlFormat != string.Empty && !string.IsNullOrEmpty(userId)
			? string.Format(pictureUrlFormat, System.Uri.EscapeDataString(userId))
			: string.Empty;
		if (callback != null) callback(url);
	}
}
