/*
 * On click, opens the invite dialog through the chat player actions.
 */
using UnityEngine;

public class InviteDialogShowAction : MonoBehaviour {
	
	public ChatPlayerActions chatPlayerActions;
	
	void OnClick(){
		chatPlayerActions.showInviteDialog();
		
	}
}
