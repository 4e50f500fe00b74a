/*
 * Shows one season rank reward's name and description, and colours its background and labels by
 * whether the tab is selected or holds the current rank's reward.
 */
using UnityEngine;
using UnityEngine.Assertions;

public class PVPSeasonRewardUITab : MonoBehaviour 
{
	public UILabel	lbTitle;
	public UILabel	lbDescription;

	public UISprite	spBackground;
	public Color	defaultColor	= Color.cyan;
	public Color	selectedColor	= Color.grey;
	public Color	currentRewardColor	= Color.cyan;

	private PVPSeasonManager.PVPSeasonRankReward	_reward;
	private UIButton								button;

	private void Awake()
	{
		button = GetComponent<UIButton>();
	}

	public PVPSeasonManager.PVPSeasonRankReward Reward
	{
		get{return _reward;}
		set
		{
			// A null reward is ignored, so the previous reward and its labels stay in place.
			if(value != null)
			{
				_reward			= value;
				lbTitle.text 	= _reward.name;
				lbDescription.text = _reward.description;

				gameObject.name	= _reward.name +" "+ _reward.description;
			}
		}
	}

	public void checkSelection(int _currentRankIndex)
	{
		setSelected(_reward.isMatching(_currentRankIndex), _reward.isMatching(_currentRankIndex));
	}

	public	void setSelected(bool selected, bool current = false)
	{
		// Current wins over selected, and a tab that is neither drops to half alpha; for example
		// setSelected(false) gives defaultColor at 0.5.
		spBackground.color = current ? currentRewardColor : selected ? selectedColor : defaultColor;

		spBackground.alpha = (!selected && !current) ? 0.5f : 1.0f;

		lbTitle.alpha = spBackground.alpha;
		lbDescription.alpha = spBackground.alpha;
	}
}
