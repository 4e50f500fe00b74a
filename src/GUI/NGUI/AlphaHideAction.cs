/*
 * Hides its object's UIPanel on entry by zeroing its alpha.
 */
using UnityEngine;

public class AlphaHideAction : Action
{
	
	public override void OnEnter ()
	{
		base.GetComponent<UIPanel>().alpha = 0;
	}
}
