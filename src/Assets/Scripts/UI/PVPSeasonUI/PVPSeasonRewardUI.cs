/*
 * Lists every season rank reward as a tab in a grid, marks the tab for the player's current rank,
 * and shows that reward's cash, gold and research. Clicking another tab previews its reward and
 * colour, and Update counts down two seconds before it returns to the current rank. Tabs are made
 * once from a hidden template, and click handlers are added on enable and removed on disable.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Assertions;

public class PVPSeasonRewardUI : MonoBehaviour {
	public UILabel		lbCash;
	public UILabel		lbGold;
	public UILabel		lbResearch;
	public UIGrid		grid;
	public GameObject	clone;
	public UISprite	background;

	private PVPSeasonRewardUITab currentRewardTab;
	public float previewResetDelay = 2f;
	private float timeLeft;
	/// <summary>
	/// True while a clicked tab other than the current one is on show; Update counts timeLeft down
	/// and then ends the preview.
	/// </summary>
	private bool inPreview;

	private List<PVPSeasonRewardUITab> _items = new List<PVPSeasonRewardUITab>();

	private void init()
	{
		clone.SetActive(true);


		PlayerCarHolder highestCarHolder = GameManager.Player.carCollectionInstance.getHighestTierPurchasedHolder;
		Car.Tier tier = highestCarHolder.patternInstance.tier;

		PVPSeasonRewardUITab item = null;
		foreach(PVPSeasonManager.PVPSeasonRankReward reward in PVPSeasonManager.Singleton.seasonRanks.rewads)
		{
			GameObject obj = Instantiate(clone, clone.transform.position, clone.transform.rotation) as GameObject;
			obj.transform.parent = grid.transform;
			obj.transform.localScale = clone.transform.localScale;

			item = obj.GetComponent<PVPSeasonRewardUITab>();
			item.Reward = reward;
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
		foreach(PVPSeasonRewardUITab item in _items)
		{
			UIEventListener.Get(item.gameObject).onClick += OnClick;
		}
	}

	private void OnDisable()
	{
		foreach(PVPSeasonRewardUITab item in _items)
		{
			UIEventListener.Get(item.gameObject).onClick -= OnClick;
		}
	}

	private void refreshRankInfo()
	{
		int index = PVPSeasonManager.Singleton.seasonRanks.currentIndex;
		for(int i=0; i<_items.Count; i++)
		{
			_items[i].checkSelection(index);
			if(_items[i].Reward.isMatching(index))
			{
				currentRewardTab = _items[i];
			}
		}
		// Uses the tab last matched in the loop, so a reward must match the current index before
		// the first refresh.
		background.color = currentRewardTab.spBackground.color;
		refreshRankInfo(PVPSeasonManager.Singleton.seasonRanks.currentRankReward);
	}
	
	private void refreshRankInfo(PVPSeasonManager.PVPSeasonRankReward _reward)
	{
		if(_reward == null)
		{
			return;
		}
		lbCash.text		= _reward.price.cash.ToString();
		lbGold.text		= _reward.price.gold.ToString();
		lbResearch.text	= _reward.price.researchPoints.ToString();
	}

	private void OnClick(GameObject obj)
	{
		PVPSeasonRewardUITab tab = obj.GetComponent<PVPSeasonRewardUITab>();
		if(tab != null)
		{
			for(int i=0; i<_items.Count; i++)
			{
				// Each tab is drawn as selected if it was clicked and in the current-reward colour
				// if it holds the player's reward, so both stay visible during a preview.
				_items[i].setSelected(tab == _items[i], _items[i] == currentRewardTab);
				if(tab != currentRewardTab)
				{
					inPreview = true;
					timeLeft = 2f;
				}
			}
			background.color = tab.spBackground.color;
			refreshRankInfo(tab.Reward);			
		}		
	}

	private void Update()
	{
		if(inPreview)
		{
			if(timeLeft > 0)
			{
				timeLeft -= Time.deltaTime;
			}
			else
			{
				inPreview = false;
				timeLeft = 0;
				// Restores the current rank's selection, background colour and reward labels once
				// the preview time has run out.
				refreshRankInfo();
			}
		}
	}
}
