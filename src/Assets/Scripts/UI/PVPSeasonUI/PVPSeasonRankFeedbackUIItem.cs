/*
 * Scrolls a grid's parent SpringPanel so this item lands at the parent's origin, then a coroutine
 * keeps the item at normal size while the spring moves and doubles its scale once the panel
 * disables itself.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Assertions;

public class PVPSeasonRankFeedbackUIItem : MonoBehaviour
{
	public UILabel	lbRank;

	public void center(UIGrid grid, bool rapidlyUpdate = false)
	{
		SpringPanel sp		= grid.transform.parent.GetComponent<SpringPanel>();
		// An item at local x 300 gives a target x of -300, which shifts the panel left by that
		// amount.
		sp.target.x			= -base.transform.localPosition.x;
		sp.enabled			= true;
		sp.rapidlyUpdate	= rapidlyUpdate;
				
		checkScale(grid);
	}

	public void resetScale()
	{
		transform.localScale = Vector3.one;
	}

	public void checkScale(UIGrid grid)
	{
		SpringPanel sp		= grid.transform.parent.GetComponent<SpringPanel>();
		StartCoroutine(Ie_scale(sp));
	}

	private IEnumerator Ie_scale(SpringPanel springPanel)
	{
		transform.localScale = Vector3.one;
		while(springPanel.enabled)
		{
			yield return null;
		}
		transform.localScale = Vector3.one * 2;
	}

	private float distance(SpringPanel springPanel)
	{
		return Vector3.Distance(transform.localPosition, springPanel.target);
	}
}
