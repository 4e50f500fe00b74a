/*
 * Three-state button: clicks cycle state 0, 1, 2 and back to 0, and setState shows only the
 * background sprite for the current state.
 */
using UnityEngine;

public class ButtonToggle3 : MonoBehaviour
{
	[System.Serializable]
	public class Settings
	{
		public UISprite background0;
		public UISprite background1;
		public UISprite background2;
	}

	public int state = 0;

	public Settings settings;
	// Use this for initialization
	void Start ()
	{
		setState ();
	}
	
	void OnClick ()
	{
		state++;
		if (state > 2)
		{
			state = 0;
		}
		setState ();
	}

	public void setState ()
	{
		NGUITools.SetActive (settings.background0.gameObject, state == 0);
		NGUITools.SetActive (settings.background1.gameObject, state == 1);
		NGUITools.SetActive (settings.background2.gameObject, state == 2);
	}
}
