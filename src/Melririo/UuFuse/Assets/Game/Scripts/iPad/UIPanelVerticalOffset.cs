/*
 * At start, sizes a clipped NGUI panel to the screen height minus topOffset and bottomOffset, and
 * centres it vertically in that band.
 */
using UnityEngine;

public class UIPanelVerticalOffset : MonoBehaviour {
	
	public float topOffset;
	public float bottomOffset;
	
	// Use this for initialization
	void Start () {
		float heightNeeded = Screen.height - topOffset - bottomOffset;
		
		UIPanel panel = GetComponent<UIPanel>();
		
		Vector4 clipRange = panel.clipRange;
		
		clipRange.w = heightNeeded;
		
		panel.clipRange = clipRange;
		
		Vector3 panelPos = panel.transform.localPosition;
		// For example, with a screen of 768 and offsets of 100 and 68, the clip height is 600 and
		// the panel y is 768 - 100 - 300 = 368.
		panelPos.y = Screen.height - topOffset - (heightNeeded / 2);
		panel.transform.localPosition = panelPos;
	}

}
