/*
 * Fills one leaderboard row with a position, a player name and a profile picture, and activates
 * the row. Image keys containing ".png" are downloaded through ImageDataHelper, and other keys are
 * looked up with getFakeProfileImageByName; both paths fall back to GameManager's default profile
 * image. A coroutine then raises the row's widgets by one depth level at the end of the frame.
 */
using UnityEngine;
using System.Collections;
using UI=UnityEngine.UI;

public class MiniLeaderboardUIItem : MonoBehaviour {

	public UI.Text                labelPlayerName;
	public UILabel                labelPlayerPosition;
	public UISprite profileImageBox;
	public UITexture uitProfileImage;
	public UISprite                highLight;
	
	public void SetData ( string playerName, string playerNumber, string profileImage)
	{
		
		this.labelPlayerPosition.text =  playerNumber;
		gameObject.SetActive(true);

		if (profileImage == null) 
		{
			// A null image key falls back to the player name, which then decides between the
			// download path and the fake-image path.
			profileImage = playerName;
		}

		if (profileImage.Contains(".png"))
		{
			StartCoroutine(ImageDataHelper.getTexture2DProfileImage(
				delegate(Texture2D texture) {

					if (texture != null)
					{
						// Runs when the download coroutine finishes, after the rest of SetData has
						// already run.
						uitProfileImage.mainTexture = texture;
					}
					else
					{
						if (texture == null)
							texture = GameManager.Singleton.defaultProfileImage;

						uitProfileImage.mainTexture = texture;
					}


				}, profileImage));
		} 
		else
		{
			uitProfileImage.mainTexture = GameManager.Singleton.getFakeProfileImageByName (profileImage);
			if (uitProfileImage.mainTexture == null) 
			{
				uitProfileImage.mainTexture = GameManager.Singleton.defaultProfileImage;
			}
		}

		// Names longer than 10 characters are cut and marked, so "Speedracer42" shows as
		// "Speedracer...".
		if (playerName.Length > 10)
		{
			playerName = playerName.Substring(0,10) + "...";
		}
		
		this.labelPlayerName.text =  playerName;
		StartCoroutine (ie_Fix_Depth ());
	}

	IEnumerator ie_Fix_Depth ()
	{
		yield return new WaitForEndOfFrame ();
		// Runs once per SetData call, so each call raises these three depths by another 1.
		profileImageBox.depth += 1;
		uitProfileImage.depth += 1;
		highLight.depth += 1;

	}


}
