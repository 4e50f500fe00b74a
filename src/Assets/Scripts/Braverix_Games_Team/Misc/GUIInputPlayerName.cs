/*
 * Fills the name input with the locally stored player name at start.
 */
using UnityEngine;

public class GUIInputPlayerName : MonoBehaviour 
{
		public UIInput input;
	
		void Start () 
		{
			input.text = PlayerLocalData.Name;
		}
}
