/*
 * Binds a UIPopupList on the same GameObject to the game language. Start selects the current
 * language. Each selection switches Language, raises ChangeLanguageEvent so translated labels
 * refresh, and sends an analytics event.
 */
using UnityEngine;

public class UILanguageSelector : MonoBehaviour {
	private UIPopupList _popupList;
	// Use this for initialization
	void Start () {
		_popupList = GetComponent<UIPopupList>();
		_popupList.onSelectionChange += onSelectionChange;
		_popupList.selection = Language.CurrentLanguage().ToString();	
	}
	
	private void onSelectionChange(string selectedItem)
	{
		Language.SwitchLanguage(selectedItem);
		Events.instance.Raise(new ChangeLanguageEvent());
		
		// The analytics event includes whole minutes since start (for example, 150 s gives "2"),
		// the player level and the name of the last completed level.
		RGAnalytics.SendEvent("Settings", "Language", selectedItem, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, Mathf.FloorToInt(Time.time / 60f).ToString(), GameManager.Player.level.ToString(), LevelManager.Singleton.getLevelDataByID(LevelManager.LastCompletedLevelID).name, string.Empty, string.Empty, string.Empty, string.Empty);
	}
}
