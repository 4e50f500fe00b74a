/*
 * Shows the player's cup icon, overall score and rank from CupManager's player data. A spinning
 * loading sprite stands in until the data is there. While enabled, the component listens to the
 * static PlayerPositionRequestEvent. Start sends a position request only when the network is
 * available. Data already present on enable is shown at once.
 */
using UnityEngine;

public class UIHubRankingInfo : MonoBehaviour
{
	public UISprite loadingSprite;
	public UISprite cupSprite;
	public UILabel overallScore;
	public UILabel rankPosition;
	
	private bool dataLoaded = false;

	void OnEnable(){
		CupManager.PlayerPositionRequestEvent += PlayerPositionRequestDone;
		
		if(CupManager.Singleton != null && CupManager.Singleton.playerData != null){
			RefreshInfo();
			IsDataLoaded = true;
		}else{
			IsDataLoaded = false;
			// With no data, the loading sprite is hidden as well, so neither the spinner nor the
			// cup shows.
			loadingSprite.gameObject.SetActive(false);
		}
	}
	
	void OnDisable() {
		CupManager.PlayerPositionRequestEvent -= PlayerPositionRequestDone;	
	}

	void Start(){
		if(!ZalreLia.Utilities.Util.IsNetworkAvailable()) {
			loadingSprite.gameObject.SetActive(false);
			cupSprite.gameObject.SetActive(false);
		}else{
			CupManager.Singleton.playerPositionRequest();
			overallScore.gameObject.SetActive(false);
			rankPosition.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Setting true swaps the loading sprite for the cup sprite, and false swaps it back. Update
	/// spins the loader only while this is false.
	/// </summary>
	public bool IsDataLoaded{
		get{
			return dataLoaded;
		}
		set{
			loadingSprite.gameObject.SetActive(!value);
			cupSprite.gameObject.SetActive(value);
			
			dataLoaded = value;
		}
	}
	
	void Update(){
		if(!dataLoaded && loadingSprite != null) {
			// The loader turns 50 degrees per unit of GameManager.Pause.realDeltaTime.
			loadingSprite.transform.eulerAngles -= Vector3.forward * GameManager.Pause.realDeltaTime * 50;
		}
	}
	
	private void PlayerPositionRequestDone(WALeaderboardDisplayData playerData){
		if(playerData != null){
			RefreshInfo();
			IsDataLoaded = true;
		}else{
			IsDataLoaded = false;
			loadingSprite.gameObject.SetActive(false);
		}

	}
	
	private void RefreshInfo(){
		if(CupManager.Singleton != null && CupManager.Singleton.playerData != null){
			// The cup is chosen from the player's leaderboard position.
			Cup cup = CupManager.Singleton.data.GetCupData(CupManager.Singleton.playerData.position);
			if(cupSprite != null){
				cupSprite.atlas = cup.atlas;
				cupSprite.spriteName = cup.smallIconSpriteName;
			}
			if(overallScore != null){
				overallScore.text = CupManager.Singleton.playerData.score.ToString();
			}
            if (rankPosition != null)
            {
                rankPosition.text = CupManager.Singleton.playerData.number.ToString();
            }
		}
		
		// After a refresh, the score and rank labels are left inactive.
		overallScore.gameObject.SetActive(false);
		rankPosition.gameObject.SetActive(false);
	}
}
