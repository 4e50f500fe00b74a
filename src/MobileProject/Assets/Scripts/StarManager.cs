/*
 * Tracks per-mission star ratings in ObscuredPrefs and derives a player rank title and star
 * rewards from them. getTotalAchievedStars sums the stored stars over the enabled levels of
 * LevelManager.Singleton, and the title lookups pick a StarTitle from that total. setMissionStars
 * compares the title the new total would reach against the name cached at Start, and raises a
 * RankUpEvent on a change before it saves. The reward lookups map a 0–5 star count onto the
 * inspector-set starScores and cashPerNewStar.
 */
using UnityEngine;
using System.Collections.Generic;
public class StarManager : MonoBehaviour {
	
	public static StarManager Singleton{get;private set;}

	public List<StarTitle> starTitles=new List<StarTitle>();
	public List<StarScore> starScores=new List<StarScore>();
	public int cashPerNewStar = 1000;

	void Awake ()
	{
		Singleton = this;
	}

	/// <summary>
	/// Holds the title name seen at Start or at the last rank change. setMissionStars compares
	/// against it, so each change is announced once.
	/// </summary>
	string _previousStarTitleName;
	void Start ()
	{
		_previousStarTitleName = currentStarTitle.name;
	}

	/// <summary>
	/// The last entry in list order whose minStars is at or below the total wins, so starTitles
	/// must be sorted by ascending minStars and must not be empty. Index 0 is the fallback when
	/// nothing qualifies.
	/// </summary>
	public StarTitle currentStarTitle{
		get{
			int total = getTotalAchievedStars();
			StarTitle currentStarTitle = starTitles[0];			
			foreach(StarTitle title in starTitles){
				if(title.minStars <= total ){
					currentStarTitle = title;
				}			
			}
			return currentStarTitle;
		}
		
		
	}
	
	

	
	/// <summary>
	/// Makes the same choice as currentStarTitle but for a given total, which lets setMissionStars
	/// test a total before it is stored.
	/// </summary>
	public StarTitle getStarTitleByStars(int _totalStars){
		StarTitle currentStarTitle = starTitles[0];
		foreach(StarTitle title in starTitles){
			if(title.minStars <= _totalStars ){
				currentStarTitle = title;
			}			
		}
		return currentStarTitle;
	}
	
	/// <summary>
	/// Gets the total achieved stars.
	/// </summary>
	/// <returns>The total achieved stars.</returns>
	public int getTotalAchievedStars(){
		if (LevelManager.Singleton == null) {
			Debug.LogError("Missing LevelManager");	
			return 0;
		}
		
		int total = 0;
		foreach (LevelData level in LevelManager.Singleton.levels) {
			if(level.enabled){
				total += getMissionStars(level.ID);
			}			
		}
		return total;
	}
	
	
	
	/// <summary>
	/// Returns the maximum attainable stars: 5 for each enabled level with hasStars, so 4 such
	/// levels give 20.
	/// </summary>
	public int getStarCount ()
	{
		if (LevelManager.Singleton == null) {
			Debug.LogError("Missing LevelManager");	
			return 0;
		}
		
		int total = 0;
		foreach (LevelData level in LevelManager.Singleton.levels) {
			if(level.enabled && level.hasStars){
				total +=  5;
			}			
		}
		return total;		
	}
	
	
	public int getMissionStars (string missionId)
	{
		return CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt ("Player_Mission_Stars_" + missionId, 0);

	}
	
	public void setMissionStars (string missionId, int stars)
	{

		
		// Takes the difference from the stored value; for example, stored 2 and new 5 gives +3, so
		// the tested total is the current total plus 3. The difference can be negative, and a
		// change to a lower title is announced too.
		int newStars = stars - getMissionStars(missionId);
		StarTitle newStarTitle = getStarTitleByStars(getTotalAchievedStars() + newStars);
		
		
		string newStarTitleName = newStarTitle.name;
		if (_previousStarTitleName != newStarTitleName) {
			_previousStarTitleName = newStarTitleName;
			Events.instance.Raise(new RankUpEvent(newStarTitle));
		}
			// Saved after the event, so listeners still read the old star count from
			// getTotalAchievedStars.
			CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt ("Player_Mission_Stars_" + missionId, stars);
	}

	
	/// <summary>
	/// Gets the mission stars by score.
	/// </summary>
	/// <returns>The mission stars by score.</returns>
	/// <param name="missionTotalScore">Mission total score.</param>
	public int getMissionStarsByScore(int missionTotalScore)
	{
		// Counts the thresholds reached: a score of 750 passes 0, 300 and 700 and gets 3 stars.
		// Any score from 0 up earns at least 1 star, and a negative score earns 0.
		int star=0;
		
		List<int> scores=new List<int>();
		scores.Add(0);
		scores.Add(300);
		scores.Add(700);
		scores.Add(2000);
		scores.Add(3000);
		
		for(int i=0;i<scores.Count;i++){
			if(scores[i]<=missionTotalScore){
				star++;
			}
		}
		return star;
	}
	
	public int getMissionStarCashByStars(int stars){
		// Clamped so starScores is indexed 0–4; 5 stars needs five entries, and 0 stars returns 0.
		stars = Mathf.Clamp(stars, 0, 5);
		int cash = 0;
		if (stars > 0) {
			cash = starScores[stars - 1].cash;
		}
		
		
		return cash;
	}
	
	public int getMissionStarGoldByStars(int stars){
		stars = Mathf.Clamp(stars, 0, 5);
		int gold = 0;
		if (stars > 0) {
			gold = starScores[stars - 1].gold;
		}
		return gold;
	}
	
	public int getMissionStarResearchPointsByStars(int stars){
		stars = Mathf.Clamp(stars, 0, 5);
		int researchPoints = 0;
		if (stars > 0) {
			researchPoints = starScores[stars - 1].researchPoints;
		}
		return researchPoints;
	}
	
	public int getCashPerNewStars(int previousStars, int currentStars){
		// Only gains pay: previous 2 and current 5 give 3 × 1000 = 3000 at the default rate, and a
		// drop clamps to 0.
		int stars = Mathf.Clamp(currentStars - previousStars, 0, 5);		
		int currentCash = stars * cashPerNewStar;
		
		return currentCash;
		
	}
	
	[System.Serializable]
	public class StarTitle
	{
		
		public string name;
		public int minStars;
		
		
	}
	
	[System.Serializable]
	public class StarScore
	{
		public int value;
		public int cash;
		public int gold;
		public int researchPoints;
		/// <summary>
		/// researchPoints is not set here and keeps its default.
		/// </summary>
		public StarScore (int value, int cash, int gold=0)
		{
			this.value = value;
			this.cash = cash; 
			this.gold = gold;
		}
	}
}
