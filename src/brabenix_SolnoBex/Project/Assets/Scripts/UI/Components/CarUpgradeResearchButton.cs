/*
 * Shows a research topic's progress and lock state. When clicked, it asks for the research tree
 * view of that topic's node.
 */
using UnityEngine;

/// <summary>
/// Represents a Upgrade Research button that uses researchTopic as a parameter.
/// </summary>
public class CarUpgradeResearchButton : MonoBehaviour {
	public UI ui;
	private ResearchTopic _researchTopic;
	private bool _isLocked;
	public ResearchTopic researchTopic
	{
		get
		{
			return _researchTopic;
		}
		set
		{
			_researchTopic = value;		
			// A null topic is still stored, but the labels and progress bar keep their earlier
			// values.
			if (_researchTopic == null)
			{
				Debug.LogWarning("Ther is no topic!!!");
				return;
			}
			ui.lbValue.text = _researchTopic.remainingPoints.ToString("N0");
			// The label ends up as current over total points, for example 40/100.
			ui.lbValue.text = string.Format("{0}/{1}", _researchTopic.currentPoints.ToString(),_researchTopic.points.ToString());
			ui.progressBar.fillAmount = _researchTopic.currentPointsInPercent;

		}
	}

	[System.Serializable]
	public class UI
	{
		public UISprite progressBarBG;
		public UISprite progressBar;
		public UILabel lbValue;
		public UISprite researchIcon;
		public UISprite lockIcon;
	}

	private void OnClick()
	{
		Debug.Log(_researchTopic.ID);
		// The node is looked up by the topic's ID, so a topic must be assigned before any click.
		ResearchTopicNode researchNode = ResearchManager.Singleton.getSelectedResearchTopicNodeByID(researchTopic.ID);
        Events.instance.Raise(new ShowUIResearchTreeViewEvent(researchNode));
	}

	public bool isLocked
	{
		get
		{
			return _isLocked;
		}
		set
		{
			_isLocked = value;
			// The lock and research icons always swap. The optional progress parts are checked
			// with Unity's object truth test and hidden while locked.
			ui.lockIcon.gameObject.SetActive(value);
			ui.researchIcon.gameObject.SetActive(!value);
			if (ui.progressBar)
			{
				ui.progressBar.gameObject.SetActive(!value);			
			}
			if (ui.lbValue)
			{
				ui.lbValue.gameObject.SetActive(!value);
			}
			if (ui.progressBarBG)
			{
				ui.progressBarBG.gameObject.SetActive(!value);
			}
		}
	}

	/// <summary>
	/// Returns whether a ui element is active
	/// </summary>
	public bool isActive
	{
		get
		{
			return gameObject.activeSelf;
		}
		set
		{
			gameObject.SetActive(value);
		}
	}
}
