/*
 * On click, calls Accept on the message definition.
 */
using UnityEngine;

public class MessageAcceptAction : MonoBehaviour {
	public MessageDefinition messageDetails;
	
	void OnClick(){
		messageDetails.Accept();
	}
}
