/*
 * Shows ResearchManager's point total in a label, using the format string. The label is refreshed
 * on enable, on every ResearchPointsChangedEvent, and when a dialog with ID research_tree or
 * research_upgrades_tree is cancelled. Each refresh runs as a coroutine that waits for the
 * singleton to exist before writing the text.
 */
using UnityEngine;
using System.Collections;

public class UIResearchPoints : MonoBehaviour
{

	public UILabel lb_points;

	/// <summary>
	/// Composite format whose {0} receives the point count as a string.
	/// </summary>
	public string format="{0}";
	void OnEnable()
	{
		Events.instance.AddListener<ResearchPointsChangedEvent>(OnResearchPointsChanged);
		Events.instance.AddListener<UIDialogActionEvent>(OnUIDialogAction);

		StartCoroutine (IE_setPoints());
	}
	
	void OnDisable()
	{
		Events.instance.RemoveListener<ResearchPointsChangedEvent>(OnResearchPointsChanged);
		Events.instance.RemoveListener<UIDialogActionEvent>(OnUIDialogAction);
	}

	void OnUIDialogAction(UIDialogActionEvent e)
	{
		if((e.sender.ID == "research_tree") ||
		   (e.sender.ID == "research_upgrades_tree"))
		{
			if(e.action == UIDialogActionEvent.Action.Cancel)
			{
				StartCoroutine (IE_setPoints());
			}

		}
	}

	void OnResearchPointsChanged(ResearchPointsChangedEvent e)
	{
		StartCoroutine (IE_setPoints());
	}



	private IEnumerator IE_setPoints()
	{

		// Caps the wait at ten end-of-frame yields for ResearchManager.Singleton to appear.
		int limit = 10;

		while((ResearchManager.Singleton == null)&&(limit > 0))
		{
			limit --;
			yield return new WaitForEndOfFrame();

		}
		lb_points.text=lb_points.text=
			string.Format(format,ResearchManager.Singleton.points.ToString());

	}

}
