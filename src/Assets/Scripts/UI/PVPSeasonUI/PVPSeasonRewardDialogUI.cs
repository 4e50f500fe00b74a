/*
 * Fills the season reward dialog's rank, cash, gold and research labels from the data its Dialog
 * passes through OnSetDataEvent, and listens only while enabled.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Assertions;

public class PVPSeasonRewardDialogUI : MonoBehaviour 
{
	public Dialog dialog;
	public UILabel	lbRank;
	public UILabel	lbCash;
	public UILabel	lbGold;
	public UILabel	lbResearch;
	
	private void OnEnable()
	{
		dialog.OnSetDataEvent += OnSetData;
	}

	private void OnDisable()
	{
		dialog.OnSetDataEvent -= OnSetData;
	}

	//for dialog usage
	private void OnSetData(Dictionary<string, object> data)
	{
		// All four keys must be in the dictionary, or the indexer throws KeyNotFoundException.
		lbRank.text 	= data["season_rank"].ToString();
		lbCash.text 	= data["season_reward_cash"].ToString();
		lbGold.text 	= data["season_reward_gold"].ToString();
		lbResearch.text	= data["season_reward_research"].ToString();
	}
}
