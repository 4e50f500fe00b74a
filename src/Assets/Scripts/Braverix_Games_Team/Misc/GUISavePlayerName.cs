/*
 * On click, stores the input's text as the local player name unless the text is empty.
 */
using UnityEngine;

public class GUISavePlayerName : MonoBehaviour 
{

	public UIInput input;
	
	void OnClick () 
	{
		if(PlayerLocalData.Name == "Anonymous")
		{
			PlayerLocalData.Name = "Anonymous";
		}

		if(input.text == string.Empty) return;
		PlayerLocalData.Name = input.text;
	}
}
