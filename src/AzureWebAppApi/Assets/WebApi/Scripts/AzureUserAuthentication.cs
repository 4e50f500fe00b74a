using UnityEngine;

/// <summary>
/// Signs the player in through the web api (user/auth) and keeps the answer in PlayerLocalData.
/// </summary>
public class AzureUserAuthentication : MonoBehaviour
{
	public bool isAuthenticationSucceed = false;

	WAUserAuthDetails getUserDetails()
	{
		WAUserAuthDetails details = new WAUserAuthDetails();
		details.name = PlayerLocalData.Name;
		details.cash = PlayerLocalData.Cash;
		details.gold = PlayerLocalData.Gold;
		details.researchPoints = PlayerLocalData.ResearchPoints;
		details.uniqueIdentifier = PlayerLocalData.UniqueIdentifier;
		details.profileImage = PlayerLocalData.URLProfileImage;
		details.facebookId = PlayerLocalData.FacebookID;
		return details;
	}

	void onPlayerData(WAPlayerData data, string error)
	{
		if (!string.IsNullOrEmpty(error) || data == null || string.IsNullOrEmpty(data.id))
		{
			Debug.LogError("AzureUserAuthentication: " + error);
			return;
		}
		PlayerLocalData.PlayerData = data;
		PlayerLocalData.isPlayerBlocked = data.blocked;
		PlayerLocalData.IsPlayerAuthenticated = true;
		isAuthenticationSucceed = true;
	}

	public void Authenticate()
	{
		if (AzureWebAppApiManager.Singleton == null)
		{
			Debug.LogError("AzureUserAuthentication: no AzureWebAppApiManager");
			return;
		}
		AzureWebAppApiManager.Singleton.Authenticate(getUserDetails(), onPlayerData);
	}

	public void LinkToFB()
	{
		if (AzureWebAppApiManager.Singleton == null)
			return;
		WAUserAuthDetails details = getUserDetails();
		details.name = PlayerLocalData.FacebookName;
		details.profileImage = PlayerLocalData.FacebookAzureProfileImageUrl;
		AzureWebAppApiManager.Singleton.LinkToFacebook(details, onPlayerData);
	}

	public void UpdatePlayerInfo(string name, string profileImage)
	{
		if (!string.IsNullOrEmpty(name))
			PlayerLocalData.Name = name;
		PlayerLocalData.URLProfileImage = profileImage;
		if (AzureWebAppApiManager.Singleton == null || PlayerLocalData.PlayerData == null)
			return;
		WAPlayerData pd = new WAPlayerData();
		pd.id = PlayerLocalData.PlayerData.id;
		pd.name = PlayerLocalData.Name;
		pd.profileImage = profileImage;
		pd.uniqueIdentifier = PlayerLocalData.UniqueIdentifier;
		pd.facebookId = PlayerLocalData.FacebookID;
		AzureWebAppApiManager.Singleton.UpdatePlayer(pd, onPlayerData);
	}
}
