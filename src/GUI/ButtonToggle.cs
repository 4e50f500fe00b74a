/*
 * On/off toggle button: each click flips state, and setState shows the matching text, translation
 * key and background sprite.
 */
using UnityEngine;

public class ButtonToggle : MonoBehaviour
{
	[System.Serializable]
	public class Settings
	{
		public UILabel label;
		public UILableTranslator translator;
		public UISprite onBackground;
		public UISprite offBackground;
		public string onText = "ON";
		public string onTextKey = "ON";
		public string offText = "OFF";
		public string offTextKey = "OFF";
	}

	public Settings settings;

	public bool state = true;
	
	void Start ()
	{	
	}
	
	void OnClick ()
	{
		state = !state;
		setState ();
	}

	/// <summary>
	/// Reapplies the visuals on enable, so a state set while inactive is shown.
	/// </summary>
	void OnEnable ()
	{
		setState ();
	}

	public void setState ()
	{
		// Label and translator are optional, but both background sprites must be assigned.
		if (settings.label != null)
		{
			settings.label.text = state ? settings.onText : settings.offText;
		}
		if (settings.translator != null)
		{
			settings.translator.textKey = state ? settings.onTextKey : settings.offTextKey;
		}
		NGUITools.SetActive (settings.onBackground.gameObject, state);
		NGUITools.SetActive (settings.offBackground.gameObject, !state);
	}
}
