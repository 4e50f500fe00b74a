/*
 * Shows the level's character as a sprite, optionally from another atlas, plus a text label.
 * setSprite also moves the sprite to the position listed for that sprite name in
 * spriteSettingList.
 */
using UnityEngine;
using System.Collections.Generic;

public class UILevelPreviewCharacter : MonoBehaviour {
	
	public UISprite sprite;
	public UILabel lb_text;
	
	public List<SpriteSettings> spriteSettingList	= new List<SpriteSettings>();
	
	public void setText (string _text) {
		lb_text.text = _text;
	}

	public void setSprite(string _name) {
		sprite.spriteName = _name;
		// The lookup returns the first entry whose name matches. With no match, the sprite keeps
		// its current position.
		SpriteSettings sprSettings = SpriteSettings.GetSpriteSettings(spriteSettingList, _name);
		if (sprSettings != null) {
			sprSettings.SetPosition(sprite);
		}
	}
	
	public void setSpriteAtlas(UIAtlas _atlas) {
		// A null atlas leaves the current atlas in place.
		if (_atlas != null)
			sprite.atlas = _atlas;
	}
			
	[System.Serializable] 
	public class SpriteSettings {
		public string	spriteName;
		public Vector3	spritePosition;
		public static SpriteSettings GetSpriteSettings(List<SpriteSettings> _spriteSettingList, string _sprite_name) {
			foreach (var item in _spriteSettingList) {
				if (item.spriteName == _sprite_name) {
					return item;
				}
			}
			return null;
		}
		public void SetPosition(UISprite _sprite) {
			_sprite.transform.localPosition = spritePosition;
		}
	}
}
