/*
 * Shows and hides a character portrait in response to UIShowCharacterEvent and
 * UIHideCharacterEvent. Start parks the position animator in reverse and records the sprite's
 * default scale and tween start, plus the tween's travel offset. A show event picks the atlas
 * entry whose name equals the sprite name and applies either the default layout or a mirrored,
 * rescaled layout for character_3, then plays the animator forward. A hide event plays the
 * animator in reverse unless it is already reversed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CharacterPopupUI: MonoBehaviour
{
	
	public TransformPositionAnimator animator;
	public UISprite character_sprite;
	public UILabel characterName;
	public List<CharacterAtlasSprite> characterAtlasSprite=new List<CharacterAtlasSprite>();
	public Vector3 character_3_Position=new Vector3(-300,-110,0);
	public Vector3 character_3_Size=new Vector3(1024,1024,1);
	/// <summary>
	/// When true, a sprite with no atlas entry is not shown unless it is already the current
	/// sprite.
	/// </summary>
	public bool dontShowIfMissingCharacter=true;
	private Vector3 defaultSpriteSize=new Vector3();
	private Vector3 defaultSpritePosition=new Vector3();
	private TweenPosition tweenPosition;
	/// <summary>
	/// Travel of the tween (to minus from), kept so that a new start point moves the same distance.
	/// </summary>
	private Vector3 tweenTo=new Vector3();
	private UIAtlas defaultAtlas;
	
	
	
	[System.Serializable]
	public class CharacterAtlasSprite
	{
		public string characterName;
		public UIAtlas atlas;
	}
	
	// Use this for initialization
	void Start ()
	{
		
		// Puts the animator in the Reverse state that OnUIHideCharacter treats as already hidden.
		animator.option=TransformPositionAnimator.Option.Reverse;
		animator.end();
		
		defaultAtlas=character_sprite.atlas;
		
		defaultSpriteSize=character_sprite.transform.localScale;
		
		tweenPosition=character_sprite.gameObject.GetComponent<TweenPosition>();
		
		if(tweenPosition!=null)
		{
			defaultSpritePosition=tweenPosition.from;
			// For example, from (0,0,0) to (0,50,0) gives (0,50,0), so character_3 later tweens
			// from (-300,-110,0) to (-300,-60,0).
			tweenTo=tweenPosition.to-tweenPosition.from;
		}

	}
	
	
	void OnEnable()
	{
		Events.instance.AddListener<UIShowCharacterEvent>(OnUIShowCharacter);
		Events.instance.AddListener<UIHideCharacterEvent>(OnUIHideCharacter);
	}
	
	void OnDisable()
	{
		Events.instance.RemoveListener<UIShowCharacterEvent>(OnUIShowCharacter);
		Events.instance.RemoveListener<UIHideCharacterEvent>(OnUIHideCharacter);
	}
	
	private void OnUIShowCharacter(UIShowCharacterEvent e)
	{
		
		// Hidden until a sprite is chosen; an early return below leaves it disabled.
		character_sprite.enabled=false;
		
		// revertRotation mirrors the whole popup by turning it 180 degrees about Y.
		if(e.revertRotation)
			transform.localRotation=Quaternion.Euler(new Vector3(0,180,0));
		else
			transform.localRotation=Quaternion.Euler(new Vector3(0,0,0));
		
		bool found=false;
		foreach (CharacterAtlasSprite _curCharacterAtlasSprite in characterAtlasSprite)
		{
			// The first entry whose characterName equals the sprite name supplies the atlas.
			if(_curCharacterAtlasSprite.characterName==e.characterSprite)
			{
				character_sprite.spriteName=e.characterSprite;
				character_sprite.atlas=_curCharacterAtlasSprite.atlas;
				
				// character_3 is flipped about Y, scaled to character_3_Size and tweened from
				// character_3_Position; every other character gets the defaults recorded in Start.
				if(_curCharacterAtlasSprite.characterName=="character_3")
				{
					character_sprite.transform.localRotation=new Quaternion(){eulerAngles=new Vector3(0,180,0)};
					
					character_sprite.transform.localScale=character_3_Size;
					
					if(tweenPosition!=null)
					{
						tweenPosition.from=character_3_Position;
						tweenPosition.to=character_3_Position+tweenTo;
					}
				}
				else
				{
					character_sprite.transform.localRotation=new Quaternion(){eulerAngles=new Vector3(0,0,0)};
					
					character_sprite.transform.localScale=defaultSpriteSize;
					
					if(tweenPosition!=null)
					{
						tweenPosition.from=defaultSpritePosition;
						tweenPosition.to=defaultSpritePosition+tweenTo;
					}
				}
				
				found=true;
				break;
			}
		}
		
		if(!found)
		{
			// The error is logged only when some atlas entries are configured.
			if(characterAtlasSprite.Count>0)
				Debug.LogError("Atlas wasn't found for " + e.characterSprite);
			
			// Shown anyway, with the current atlas, if missing characters are allowed or the
			// sprite name is unchanged; otherwise the show is abandoned.
			if(!dontShowIfMissingCharacter || e.characterSprite==character_sprite.spriteName)
			{
				character_sprite.spriteName=e.characterSprite;
			}
			else
			{
				return;

			}
		}
		
		animator.option=TransformPositionAnimator.Option.Default;
		character_sprite.enabled=true;
		animator.Play();
	}
	
	private void OnUIHideCharacter(UIHideCharacterEvent e)
	{
		// Reverse marks the popup as already hiding or hidden, so repeated hide events do not
		// replay it.
		if(animator.option==TransformPositionAnimator.Option.Reverse)
			return;
		
		animator.option=TransformPositionAnimator.Option.Reverse;
		animator.Play();
	}
}
