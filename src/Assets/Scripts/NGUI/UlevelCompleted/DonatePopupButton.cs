/*
 * On click, passes this button to msr to toggle the donate popup.
 */
using UnityEngine;

public class DonatePopupButton : MonoBehaviour {

	public ChatMessageDefinition msr;
	
	void OnClick () {
		print ("clicked");
		msr.ToggleDonatePopup (this);
	}
}
