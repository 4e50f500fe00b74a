/*
 * Level marker on the map: it works out locked or unlocked from LevelData and the total stars
 * earned, then toggles the locked, unlocked, selected and latest objects, the star row and the
 * stars-needed badge. Clicking an unlocked marker raises a select event that every enabled marker
 * receives, so the sender shows as selected and the other markers clear their selection.
 */
using UnityEngine;

public class MGMapMarker : MonoBehaviour
{
	public MGMapMarkerStars markerStars;
	public MGMapMarkerStarsToUnlock markerStarsToUnlock;

	public GameObject obj_locked, obj_unlocked, obj_selected, obj_shared, obj_latest;
	public bool latest = false;
	public UILabel obj_number_lbl;
	public Color latest_selected_color;

	private LevelData _levelData;
	public LevelData levelData{set{_levelData = value;}get{return _levelData;}}

	void OnEnable()
	{
		Events.instance.AddListener<MGMapMarkerSelectEvent>(OnMGMapMarkerSelect);
	}

	void OnDisable()
	{
		Events.instance.RemoveListener<MGMapMarkerSelectEvent>(OnMGMapMarkerSelect);
	}

	public void chekState(bool latest = false)
	{
		// Unlocking needs no stars left and one of the level unlock flags: needing 12 with 9
		// earned leaves 3, so the marker stays locked.
		int starsLeftToUnlock = levelData.collectStarsToUnlock - StarManager.Singleton.getTotalAchievedStars();
		bool _isUnlocked = (starsLeftToUnlock <= 0 && (levelData.isCompleteLevelsUnlocked || levelData.unlocked));

		this.latest = latest;

		obj_locked.SetActive(!_isUnlocked);

		obj_number_lbl.gameObject.SetActive(_isUnlocked);

		setSelected(_isUnlocked, false);

		markerStars.gameObject.SetActive(!levelData.hasStars ? false : _isUnlocked);
		if(levelData.hasStars)
		{
			if (_isUnlocked) {
				markerStars.setActiveStarsCount(levelData.completedStars);
			}
		}

		markerStarsToUnlock.setActive(levelData.hasStars && !levelData.isStarsUnlocked);
		// The badge text is only rewritten while stars are still missing.
		if(starsLeftToUnlock > 0)
		{
			markerStarsToUnlock.setValue(starsLeftToUnlock + string.Empty);
		}
	}

	void setSelected(bool _isUnlocked, bool _isSelected)
	{
		obj_unlocked.SetActive(_isUnlocked && !_isSelected && !latest);

		obj_selected.SetActive(!_isUnlocked ? false : _isSelected);

		obj_latest.SetActive(_isUnlocked && !_isSelected && latest);

		UISprite latest_bg = obj_latest.GetComponent<UISprite>();
		// When a marker is both latest and selected, the latest object stays visible beside
		// obj_selected with the latest_selected_color tint; otherwise its tint returns to white.
		if(_isUnlocked && latest && _isSelected == true)
		{
			obj_latest.SetActive(true);
			latest_bg.color = latest_selected_color;
		}
		else
		{
			latest_bg.color = new Color32(255, 255, 255, 255);
		}
	}

	public void select()
	{
		OnClick();
	}

	void OnClick()
	{
		int starsLeftToUnlock = levelData.collectStarsToUnlock - StarManager.Singleton.getTotalAchievedStars();
		bool _isUnlocked = (starsLeftToUnlock <= 0 && (levelData.isCompleteLevelsUnlocked || levelData.unlocked));

		// Locked markers ignore both clicks and select().
		if(!_isUnlocked)
			return;
		
		Events.instance.Raise(new MGMapMarkerSelectEvent(this));
	}
	
	void OnMGMapMarkerSelect(MGMapMarkerSelectEvent e)
	{
		int starsLeftToUnlock = levelData.collectStarsToUnlock - StarManager.Singleton.getTotalAchievedStars();
		bool _isUnlocked = (starsLeftToUnlock <= 0 && (levelData.isCompleteLevelsUnlocked || levelData.unlocked));
		setSelected(_isUnlocked, e.sender == this);
	}
}
