/*
 * Writes a preformatted time string to a single label. UILevelPreview passes either a formatted
 * mission time or a level's overall time.
 */
using UnityEngine;

public class UILevelPreviewTime : MonoBehaviour {
	
	public UILabel lb_time;
	
	public void setTime (string _time) {
		lb_time.text = _time;
	}
}
