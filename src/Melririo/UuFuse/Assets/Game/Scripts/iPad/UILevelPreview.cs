/*
 * Fills a level preview panel whenever a map marker raises MGMapMarkerSelectEvent: title, stars,
 * times, objective, mission picture, character portrait, and the level handed to the race button.
 * The character's line is either set at once or, with typingTextActive, typed out by Update one
 * character at a time from the _text buffer that the select handler loads. The listener exists
 * only while the component is enabled.
 */
using UnityEngine;

public class UILevelPreview : MonoBehaviour {
	public UILabel		title;
	public UISprite		sprite;
	
	public MGMapMarkerStars		markerStars;
	
	public UILevelPreviewTime	personalTime;
	public UILevelPreviewTime	bestTime;
	
	public UILevelPreviewObjective	objective;
	
	public UILevelPreviewCharacter	character;
	
	public UILevelPreviewRaceButton	raceButton;
	
	private string	_text;
	private bool	_text_typed;
	private int		_text_index;
	/// <summary>
	/// _time_spent holds the unscaled seconds since the last typed character, and _text_index is
	/// the next character of _text to append.
	/// </summary>
	private float	_time_spent;	

	public bool		typingTextActive	= true;
	public float	typingSpeed	= 0.025f;
	

	void OnEnable () {
		Events.instance.AddListener<MGMapMarkerSelectEvent>(OnMGMapMarkerSelect);		
	}
	
	void OnDisable () {
		Events.instance.RemoveListener<MGMapMarkerSelectEvent>(OnMGMapMarkerSelect);		
	}

	void Update() {
		if (typingTextActive)
		{
			if (!_text_typed && !string.IsNullOrEmpty(_text)) {
				_time_spent += Time.unscaledDeltaTime;
				// At most one character is added per frame and leftover time is dropped. At 60 fps
				// with the default 0.025 s, the sum passes 0.025 on every second frame, which
				// gives about 30 characters a second.
				if (_time_spent >= typingSpeed) {
					character.lb_text.text += _text[_text_index];

					_time_spent = 0;
					_text_index++;
					// After the last character, the buffer is cleared so the guard above stops
					// typing until the next selection.
					if (_text_index == _text.Length) {
						_text_typed = true;
						_text = string.Empty;
						_text_index = 0;
					}
				}
			}
		}
	}
	
	void OnMGMapMarkerSelect (MGMapMarkerSelectEvent e) {
		LevelData levelData	= e.sender.levelData;
		
		// A level counts as playable when it is unlocked or its completion unlock flag is set.
		// This gates only the star display.
		bool playable = levelData.isCompleteLevelsUnlocked || levelData.unlocked;
		
		title.text = levelData.name;
		
		// Stars show only for levels that have them and are playable. Otherwise the star object is
		// hidden and its count is left as it was.
		markerStars.gameObject.SetActive(levelData.hasStars && playable);
		
		if (levelData.hasStars)
		{
			if (playable)
			{
				markerStars.setActiveStarsCount(levelData.completedStars);
			}
		}
		float missionTime		= levelData.missionTime;
		
		string missionTimeStr	= Calculator.ToTime(missionTime, "{0:00}:{1:00}:{2:00}");
	
		// A zero mission time is shown as a dashed placeholder rather than 00:00:00.
		if (missionTime == 0) {
			missionTimeStr = "- - : - - : - -";
		}

		personalTime.setTime(missionTimeStr);	
		bestTime.setTime(levelData.overallTime);	
		
		objective.setText(levelData.description);
		
		if(sprite != null && sprite.atlas != null)
		{
			string sprName = levelData.ID;
			
			// The mission picture is the atlas sprite named by the level ID. It falls back to the
			// placeholder sprite when the atlas has no sprite of that name.
			if(sprite.atlas.GetSprite(sprName) == null)
				sprName = "mission_pic_placeholder";
			
			sprite.spriteName = sprName;
		}
		
		// The label, buffer and index are cleared before the new text is loaded. This stops a
		// half-typed line from an earlier selection from continuing into this one.
		character.setText(string.Empty);
		_text = string.Empty;
		
		_text_typed = false;
	    _text_index = 0;
		
		if (!typingTextActive) {
			character.setText(levelData.characterText);
		} else {
			_text = levelData.characterText;
		}
		
		character.setSpriteAtlas(levelData.characterAtlas);
		character.setSprite(levelData.characterSpriteName);
			
		raceButton.levelData = levelData;
	}
	

}
