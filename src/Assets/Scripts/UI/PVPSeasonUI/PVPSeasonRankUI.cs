/*
 * Shows the current season rank name, the win streak and the selected tier, plus a row of point
 * markers made once from a hidden template. Each enable refreshes the labels and sets how many
 * markers show and how many are filled, using the current rank's points and position.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Assertions;


public class PVPSeasonRankUI : MonoBehaviour {
	public UILabel		lbSelectedTier;
	public UILabel		lbRank;
	public UILabel		lbWinStreak;

	public UIGrid		grid;
	public GameObject	clone;
	private List<PVPSeasonRankUIPoint> _items = new List<PVPSeasonRankUIPoint>();

	private void init()
	{
		clone.SetActive(true);

		PVPSeasonRankUIPoint item = null;
		// Exactly six markers are made, so a rank with more than six points has no marker for the
		// extra points.
		for(int i=0; i<6; i++)
		{
			GameObject obj = Instantiate(clone, clone.transform.position, clone.transform.rotation) as GameObject;
			obj.transform.parent = grid.transform;
			obj.transform.localScale = clone.transform.localScale;
			item = obj.GetComponent<PVPSeasonRankUIPoint>();
			_items.Add(item);
		}			
		clone.SetActive(false);
		grid.Reposition();
	}

	private void OnEnable()
	{
		if(_items.Count == 0)
		{
			init();
		}

		refreshRankInfo();
	}

	private void refreshRankInfo()
	{
		lbRank.text			= PVPSeasonManager.Singleton.seasonRanks.currentRank.name;
		lbWinStreak.text	= EventTrackingManager.Singleton.inGameTotalPVPSeasonWinInARowCount.ToString();
		lbSelectedTier.text	= PVPLocalData.Season_SelectedCarTier.ToString();
		for(int i=0; i<_items.Count; i++)
		{
			// With points 4 and position 2, markers 0 and 1 show filled, markers 2 and 3 show
			// empty, and markers 4 and 5 are hidden.
			if(i < PVPSeasonManager.Singleton.seasonRanks.currentRank.points)
			{
				_items[i].isActive	= true;
				_items[i].isFilled	= PVPSeasonManager.Singleton.seasonRanks.currentRank.position > i;
			}
			else
			{
				_items[i].isActive = false;
			}
		}
	}
}
