/*
 * Clicking the button submits the linked chatInput through its OnSubmit.
 */
using UnityEngine;

public class ChatSendButtonAction : MonoBehaviour
{
	public ChatInput chatInput;

	void OnClick()
	{
		chatInput.OnSubmit();
	}
}
