/*
 * Chat text box that gains focus on a Return release. Each submitted line goes to TextAdded
 * subscribers, and then the box is cleared.
 */
using UnityEngine;

public class ChatInput : MonoBehaviour
{	
	public string chatFormat = "[{0}]{1}[-]: {2}";
	public Color selfColor = Color.green;
	public Color otherColor = Color.red;
	
	public ChatMessageManager chatWindow;
	
	public delegate void ChatTextEvent(string text);
	public event ChatTextEvent TextAdded;
	
	private UIInput input;
	
	/// <summary>
	/// Set by OnSubmit, so the Return release after sending a line clears this flag instead of
	/// focusing the box again.
	/// </summary>
	private bool ignoreNextEnter;
	
	// Use this for initialization
	void Start ()
	{
		input = GetComponent<UIInput>();
	}
	
	// Update is called once per frame
	void Update()
	{
		if(Input.GetKeyUp(KeyCode.Return))
		{
			if(!ignoreNextEnter && !input.selected)
			{
				input.selected = true;
			}
			ignoreNextEnter = false;
		}
	}
	
	public void OnSubmit()
	{
		if(TextAdded != null)
		{
			TextAdded(input.text);
		}
		input.text = string.Empty;
		ignoreNextEnter = true;
	}
}
