/*
 * Holds only a lazily found AzureUserAuthentication reference and a gold reward value; it has no
 * login flow or event handlers of its own.
 */
using UnityEngine;
using Prime31;
using CodeStage.AntiCheat.ObscuredTypes;

public class IOSFacebookUserAuthentication : MonoBehaviour
{
	//
	// MonoBehaviour
	//
	#region Public Properties
	public UITexture debugProfileImage;
	#endregion Public Properties
	
	#region Private Variables
	private AzureUserAuthentication _azureUserAuthentication;
	
	public ObscuredInt rewardGold = 10;
	#endregion Private Variables
	
	public AzureUserAuthentication azureUserAuthentication
	{
		get
		{
			// The scene is searched only while the cached field is null.
			if (_azureUserAuthentication == null) {
				_azureUserAuthentication = GameObject.FindObjectOfType(typeof(AzureUserAuthentication)) as AzureUserAuthentication;
			}
			return _azureUserAuthentication;
		}
	}
}
