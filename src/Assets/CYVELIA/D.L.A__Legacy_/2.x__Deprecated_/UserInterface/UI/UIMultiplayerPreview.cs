/*
 * Fills a multiplayer preview on enable with the best purchased car's HP and the number of PVP
 * levels whose speed window holds that car's top speed. It also shows the player's cup ranking
 * from CupManager. Ranking widgets stay hidden behind a spinning loader until player data exists.
 * The static PlayerPositionRequestEvent, subscribed while enabled, reruns the ranking refresh.
 */
using UnityEngine;

public class UIMultiplayerPreview : MonoBehaviour {
	
	public MGUIText ranking ;
	public MGUIText racetrackPool;
	public MGUIText opponentsBaseCarPower;
	
	public UISprite nextCupProgressBar;
	public UISprite nextCupProgressBarBackgound;
	public UISprite currentCupSprite;
	public UISprite loadingSprite;
	
	public UILabel nextCupLbl;
	public UILabel rankingPositionLbl;
	public UILabel rankingPositionValue;
	
	private Player _player;
	
	void OnEnable() {
		IsRankingDataLoaded = false;
		
		CupManager.PlayerPositionRequestEvent += PlayerPositionRequestDone;
		
		if(_player == null) {
			_player = GameManager.Player;
		}
		
		// The event subscription above happens before this return, so later position results still
		// refresh the ranking when no player exists yet.
		if(_player == null) {
			return;
		}
		
		PlayerCarHolder bestCar= _player.carCollectionInstance.getBestPurchasedHolder;
		// Top speed comes from getEngineMaxSpeed with argument 10f and decides which PVP levels
		// count.
		float bestCarTopSpeed = bestCar.patternInstance.getEngineMaxSpeed(10f);
		opponentsBaseCarPower.setText(bestCar.patternInstance.getHP() + string.Empty);

		int gamesPool=0;
		foreach(LevelData ld in LevelManager.Singleton.levels) {
			if(!ld.isPVP) {
				continue;
			}
			// Both bounds are inclusive. For example, a top speed of 180 counts for a level with a
			// minimum of 150 and a maximum of 180.
			if(bestCarTopSpeed >= ld.pvpMinSpeed && bestCarTopSpeed <= ld.pvpMaxSpeed) {
				gamesPool++;
			}
		}
		
		racetrackPool.setText(gamesPool + string.Empty);
		
		refreshPlayerPositionResult();
	}
	
	public bool IsRankingDataLoaded{
		get{
			return rankingDataLoaded;
		}
		set{
			loadingSprite.gameObject.SetActive(!value);
			nextCupProgressBar.gameObject.SetActive(value);
			currentCupSprite.gameObject.SetActive(value);
			nextCupProgressBarBackgound.gameObject.SetActive(value);
			
			nextCupLbl.gameObject.SetActive(value);
			rankingPositionLbl.gameObject.SetActive(value);
			rankingPositionValue.gameObject.SetActive(value);
			
			rankingDataLoaded = value;
		}
	}
	
	private void refreshPlayerPositionResult(){
		if(CupManager.Singleton != null && CupManager.Singleton.playerData != null){
			IsRankingDataLoaded = true;
			
			rankingPositionValue.text = CupManager.Singleton.playerData.number.ToString();
			
			Cup currentCup = CupManager.Singleton.data.GetCupData(CupManager.Singleton.playerData.position);
			Cup nextCup = CupManager.Singleton.data.GetNextCup(currentCup);
			
			
			
			// The bar shows how far the player's position has moved from the current cup's
			// position toward the next cup's position.
			nextCupProgressBar.fillAmount = (CupManager.Singleton.playerData.position - currentCup.position) / (nextCup.position - currentCup.position);
			
			if(currentCupSprite != null){
				currentCupSprite.atlas = currentCup.atlas;
				currentCupSprite.spriteName = currentCup.bigIconSpriteName;
			}

			    
		}else{
			Debug.Log("player data == null");
			IsRankingDataLoaded = false;
			// With no data, the loader is hidden too, so the whole ranking area is empty.
			loadingSprite.gameObject.SetActive(false);
		}
	}
	
	
	
	/// <summary>
	/// Read by Update and IsRankingDataLoaded. It is set only through that property.
	/// </summary>
	bool rankingDataLoaded = false;
	
	void Update() {
		if(!rankingDataLoaded && loadingSprite != null) {
			// The loader turns 50 degrees per unit of GameManager.Pause.realDeltaTime while
			// ranking data is missing.
			loadingSprite.transform.eulerAngles -= Vector3.forward * GameManager.Pause.realDeltaTime * 50;
		}
	}
	
	void OnDisable() {
		CupManager.PlayerPositionRequestEvent -= PlayerPositionRequestDone;	 	
	}
	
	private void PlayerPositionRequestDone(WALeaderboardDisplayData playerData){
		refreshPlayerPositionResult();
	}
}
