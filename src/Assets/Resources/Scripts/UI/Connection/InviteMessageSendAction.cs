/*
 * On click, sends the input text as an invite to the definition's user id, then clears the input.
 */
using UnityEngine;

public class InviteMessageSendAction : MonoBehaviour {
	
	public MessageServerHandler serverHandler;
	public UIInput textLbl;
	public ChatMessageDefinition def;
	
	void OnClick(){
		
		serverHandler.sendInviteMessage(textLbl.text, def.userId);
		textLbl.text = string.Empty;
		
	}
}
