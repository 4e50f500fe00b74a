/*
 * On click, asks the message server handler to load messages.
 */
using UnityEngine;

public class MessageListLoadAction : MonoBehaviour {
	
	public MessageServerHandler serverHandler;
	
	void OnClick(){
		serverHandler.loadMessages();
	}
}
