/*
 * Drives a shift-indicator light bar built from NGUI sprite groups and two labels. SetState takes
 * one State, recolours each sprite group and label it touches to the positive, negative, good or
 * transparent colour, and then either blinks or steadies the switchNow sprites. Blinking has no
 * timer of its own. It toggles only inside SetState, when a blinking state is passed and more than
 * blinkInterval seconds have passed since the last toggle, so the caller must keep calling
 * SetState for the blink to run.
 */
using UnityEngine;

public class GearLights : MonoBehaviour
{

	/// <summary>
	/// Soon1-3 values light one, two or three "soon" groups. Rev, Off and Only states recolour only
	/// the rev groups and labels. Gear states also recolour the gear groups.
	/// </summary>
	public enum State
	{
		Off,
		RevSoon1,
		RevSoon2,
		RevSoon3,
		GearSoon1,
		GearSoon2,
		GearSoon3,
		RevNow,
		RevGood,
		RevLate,
		GearNow,
		GearGood,
		GearLate,
		OnlyNow,
		OnlyGood
	}
	
	/// <summary>
	/// Time.time of the last blink toggle, compared with blinkInterval in SetState.
	/// </summary>
	private float lastblink;
	private bool enableBlink;
	[HideInInspector]
	public State state;
	public UI ui = new UI();
	public Color positive = Color.green;
	public Color negative = Color.red;
	public Color good = Color.yellow;
	/// <summary>
	/// Alpha 0, so it hides sprites and labels by colour without deactivating their GameObjects.
	/// </summary>
	private Color transparent = new Color(0,0,0,0);
	/// <summary>
	/// With 0.1 the switchNow sprites flip at most once per 0.1 s, so a full on/off cycle takes at
	/// least 0.2 s.
	/// </summary>
	private float blinkInterval = 0.1f;
	
	/// <summary>
	/// Sprite arrays are iterated without null checks, so every array a state uses must be
	/// assigned; an empty array just does nothing.
	/// </summary>
	[System.Serializable]
	public class UI
	{
		public UISprite[] switchNow;
		public UISprite[] switchSoon1;
		public UISprite[] switchSoon2;
		public UISprite[] switchSoon3;
		
		public UISprite[] switchGearNow;
		public UISprite[] switchGearSoon1;
		public UISprite[] switchGearSoon2;
		public UISprite[] switchGearSoon3;
		
		public UILabel shiftGood;
		public UILabel shiftNow;
	}
	
	
	/// <summary>
	/// Applies one colour to every sprite in the group.
	/// </summary>
	private void switchColor(UISprite[] sprites, Color color)
	{
		foreach (UISprite sprite in sprites) {
			sprite.color = color;
		}
	}

	public void SetState(State state)
	{
		this.state = state;
		// Reset before the switch so that only the cases that set it again blink: RevNow, RevGood,
		// GearNow, GearGood and OnlyNow.
		enableBlink = false;
		switch (state) {
			
		// Late states paint every rev light in the negative colour and keep both labels hidden.
		case State.RevLate:
			switchColor (ui.switchNow, negative);
			switchColor (ui.switchSoon1, negative);
			switchColor (ui.switchSoon2, negative);
			switchColor (ui.switchSoon3, negative);
			
			ui.shiftGood.color = transparent;
			ui.shiftNow.color = transparent;
			
			break;
			
		case State.RevNow:
			switchColor (ui.switchNow, positive);
			switchColor (ui.switchSoon1, negative);
			switchColor (ui.switchSoon2, negative);
			switchColor (ui.switchSoon3, negative);
			
			ui.shiftGood.color = transparent;
			ui.shiftNow.color = transparent;
			
			enableBlink = true;
			break;
			
		case State.RevGood:
			switchColor (ui.switchNow, good);
			switchColor (ui.switchSoon1, negative);
			switchColor (ui.switchSoon2, negative);
			switchColor (ui.switchSoon3, negative);
			
			ui.shiftGood.color = transparent;
			ui.shiftNow.color = transparent;
			
			enableBlink = true;
			break;
			
			
		case State.GearLate:
			switchColor (ui.switchNow, negative);
			switchColor (ui.switchSoon1, negative);
			switchColor (ui.switchSoon2, negative);
			switchColor (ui.switchSoon3, negative);
			
			switchColor (ui.switchGearNow, negative);
			switchColor (ui.switchGearSoon1, negative);
			switchColor (ui.switchGearSoon2, negative);
			switchColor (ui.switchGearSoon3, negative);
			
			ui.shiftGood.color = transparent;
			// GearLate is the only state that shows shiftNow in the negative colour.
			ui.shiftNow.color = negative;
			break;
			
		case State.GearNow:
			switchColor (ui.switchNow, positive);
			switchColor (ui.switchSoon1, negative);
			switchColor (ui.switchSoon2, negative);
			switchColor (ui.switchSoon3, negative);
			
			switchColor (ui.switchGearNow, positive);
			switchColor (ui.switchGearSoon1, negative);
			switchColor (ui.switchGearSoon2, negative);
			switchColor (ui.switchGearSoon3, negative);

			ui.shiftGood.color = transparent;
			ui.shiftNow.color = positive;
			enableBlink = true;
			break;
			
		case State.GearGood:
			switchColor (ui.switchNow, good);
			switchColor (ui.switchSoon1, negative);
			switchColor (ui.switchSoon2, negative);
			switchColor (ui.switchSoon3, negative);
			
			switchColor (ui.switchGearNow, good);
			switchColor (ui.switchGearSoon1, negative);
			switchColor (ui.switchGearSoon2, negative);
			switchColor (ui.switchGearSoon3, negative);
			
			ui.shiftGood.color = good;
			ui.shiftNow.color = transparent;
			enableBlink = true;
			break;
			
		// Off clears only the rev groups and labels; the gear groups keep whatever colour the last
		// Gear state gave them.
		case State.Off:
			switchColor (ui.switchNow, transparent);
			switchColor (ui.switchSoon1, transparent);
			switchColor (ui.switchSoon2, transparent);
			switchColor (ui.switchSoon3, transparent);
			
			ui.shiftGood.color = transparent;
			ui.shiftNow.color = transparent;
			break;
		
		case State.OnlyNow:
			switchColor (ui.switchNow, positive);
			switchColor (ui.switchSoon1, transparent);
			switchColor (ui.switchSoon2, transparent);
			switchColor (ui.switchSoon3, transparent);
			
			ui.shiftGood.color = transparent;
			ui.shiftNow.color = transparent;
			enableBlink = true;
			break;
			
		// Unlike OnlyNow, OnlyGood does not blink, so its switchNow sprites are forced active
		// below.
		case State.OnlyGood:
			switchColor (ui.switchNow, good);
			switchColor (ui.switchSoon1, transparent);
			switchColor (ui.switchSoon2, transparent);
			switchColor (ui.switchSoon3, transparent);
			
			ui.shiftGood.color = transparent;
			ui.shiftNow.color = transparent;
			break;
			
		// Soon states fill the negative lights cumulatively: Soon1 lights group 1, Soon2 groups
		// 1-2 and Soon3 groups 1-3, with switchNow hidden.
		case State.RevSoon1:
			switchColor (ui.switchNow, transparent);
			switchColor (ui.switchSoon1, negative);
			switchColor (ui.switchSoon2, transparent);
			switchColor (ui.switchSoon3, transparent);
			
			ui.shiftGood.color = transparent;
			ui.shiftNow.color = transparent;
			break;

		case State.RevSoon2:
			switchColor (ui.switchNow, transparent);
			switchColor (ui.switchSoon1, negative);
			switchColor (ui.switchSoon2, negative);
			switchColor (ui.switchSoon3, transparent);
			
			ui.shiftGood.color = transparent;
			ui.shiftNow.color = transparent;
			break;

		case State.RevSoon3:
			switchColor (ui.switchNow, transparent);
			switchColor (ui.switchSoon1, negative);
			switchColor (ui.switchSoon2, negative);
			switchColor (ui.switchSoon3, negative);
			
			ui.shiftGood.color = transparent;
			ui.shiftNow.color = transparent;
			break;

		case State.GearSoon1:
			switchColor (ui.switchNow, transparent);
			switchColor (ui.switchSoon1, negative);
			switchColor (ui.switchSoon2, transparent);
			switchColor (ui.switchSoon3, transparent);
			
			switchColor (ui.switchGearNow, transparent);
			switchColor (ui.switchGearSoon1, negative);
			switchColor (ui.switchGearSoon2, transparent);
			switchColor (ui.switchGearSoon3, transparent);
			
			ui.shiftGood.color = transparent;
			ui.shiftNow.color = transparent;
			break;

		case State.GearSoon2:
			switchColor (ui.switchNow, transparent);
			switchColor (ui.switchSoon1, negative);
			switchColor (ui.switchSoon2, negative);
			switchColor (ui.switchSoon3, transparent);
			
			switchColor (ui.switchGearNow, transparent);
			switchColor (ui.switchGearSoon1, negative);
			switchColor (ui.switchGearSoon2, negative);
			switchColor (ui.switchGearSoon3, transparent);
			
			ui.shiftGood.color = transparent;
			ui.shiftNow.color = transparent;
			break;

		case State.GearSoon3:
			switchColor (ui.switchNow, transparent);
			switchColor (ui.switchSoon1, negative);
			switchColor (ui.switchSoon2, negative);
			switchColor (ui.switchSoon3, negative);
			
			switchColor (ui.switchGearNow, transparent);
			switchColor (ui.switchGearSoon1, negative);
			switchColor (ui.switchGearSoon2, negative);
			switchColor (ui.switchGearSoon3, negative);
			
			// GearSoon3 is the only Soon state that also shows the shiftGood label.
			ui.shiftGood.color = good;
			ui.shiftNow.color = transparent;
			break;
			
		}
		
		// Example: with lastblink at 1.00 and calls at 1.05 and 1.12, only the 1.12 call toggles
		// (0.12 > 0.1) and moves lastblink to 1.12.
		if(enableBlink){
			if (Time.time - lastblink > blinkInterval) {
				foreach (UISprite sprite in ui.switchNow) {
					// Toggles the GameObject's active flag rather than its colour, so the colour
					// set above is kept between blinks.
					NGUITools.SetActive(sprite.gameObject,!NGUITools.GetActive(sprite.gameObject));
				}
				lastblink = Time.time;
			}
		}else{
			// Non-blinking states reactivate every switchNow sprite, so a blink that stopped while
			// the sprites were off doesn't leave them hidden.
			foreach (UISprite sprite in ui.switchNow) {
				NGUITools.SetActive(sprite.gameObject,true);
			}
		}
	}
}
