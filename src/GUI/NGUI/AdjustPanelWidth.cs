/*
 * On entry, sizes a panel sprite to a fraction of screen width and spreads the buttons evenly
 * across it, left to right in array order, each with the same width and a refreshed collider.
 */
using UnityEngine;

public class AdjustPanelWidth: Action
{
	public GameObject[] buttons;
	public GameObject   panelSprite;	
	public float distanceBetweenButtons;
	public float distanceBetweenButtonAndPanelEdge;
	public float panelToScreenRatio;
	
	public override void OnEnter ()
	{
		if (buttons.Length > 0)
		{
			// Ratios outside (0, 1] fall back to full width.
			if (panelToScreenRatio <= 0 || panelToScreenRatio > 1)
			{
				panelToScreenRatio = 1;
			}
			float panelWidth = Screen.width * transform.root.GetComponent<UIRoot>().GetPixelSizeAdjustment(Screen.height);
			print("panelWidth = " + panelWidth );
			if (panelSprite != null)
			{
				Vector3 localScale = panelSprite.transform.localScale;
				localScale.x = panelWidth * panelToScreenRatio;
				panelSprite.transform.localScale = localScale;
				panelWidth = localScale.x;
			}
			
			// Example: width 960, edge 20, gap 10, four buttons give (960 − 40 − 30) / 4 = 222.5;
			// the first center is −480 + 111.25 + 20 = −348.75, the last 348.75, leaving 20 at
			// each edge.
			float targetButtonWidth = ( panelWidth - (distanceBetweenButtonAndPanelEdge * 2) - ( distanceBetweenButtons * ( buttons.Length - 1 ) ) ) / buttons.Length;
			float xDelta = (targetButtonWidth / 2) ;
			print ("targetButtonWidth = " + targetButtonWidth);
			print ("xDelta = " + xDelta );
			// With no room left, spacing becomes zero (the field itself is overwritten) and the
			// full screen width is divided evenly.
			if (targetButtonWidth <= 0)
			{
				distanceBetweenButtons = 0;
				panelWidth = Screen.width * transform.root.GetComponent<UIRoot>().GetPixelSizeAdjustment(Screen.height);
				targetButtonWidth = (panelWidth / buttons.GetLength(0)) - (distanceBetweenButtons * 2);
				xDelta = (targetButtonWidth / 2) + distanceBetweenButtons;
			}
			
			Vector3 newLocalScale = buttons[0].GetComponentInChildren<UISprite>().transform.localScale;
			newLocalScale.x = targetButtonWidth;
			
			for (int i = 0; i < buttons.Length; i++)
			{
				buttons[i].GetComponentInChildren<UISprite>().transform.localScale =  newLocalScale;
				
				Vector3 localPosition = buttons[i].transform.localPosition;
				if (i == 0)
				{
					localPosition.x = 0 - (panelWidth / 2) + xDelta + distanceBetweenButtonAndPanelEdge ;
				}
				else
				{
					localPosition.x = buttons[i-1].transform.localPosition.x + (xDelta * 2) + distanceBetweenButtons;
				}
				buttons[i].transform.localPosition = localPosition;
				NGUITools.AddWidgetCollider( buttons[i] );
			}
		}
	}
}
