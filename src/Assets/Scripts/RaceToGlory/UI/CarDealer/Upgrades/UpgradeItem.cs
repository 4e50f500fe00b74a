/*
 * Drives one upgrade category row. It draws one level marker per possible level, colored upgraded,
 * available or unavailable from the player car's component group, and runs an upgrade button that
 * swaps to confirm and cancel before buying the next level. Start builds the markers and records
 * the first buyable level. refreshColors recomputes this after a purchase or on re-enable and
 * switches the button between its buy state and a maximum-reached state. The nested UI and Formats
 * classes hold the inspector references, texts, colors and spacing.
 */
using UnityEngine;
using System.Collections.Generic;

public class UpgradeItem : MonoBehaviour {

	public Player player;
	// id of upgrade category (Engine, Body, Intake...)
	public int upgradeIndex;
	// how many upgrade versions can be on that category (5, 10, 15,...)
	public int maxLevel = 15;

	public TopPanel topPanel;


	public UI ui = new UI ();
	public Formats formats = new Formats ();

	//references just for quicker code 
	private CarComponentGroup cmp;
	private List<GameObject> upgradeSprites = new List <GameObject>();
	/// <summary>
	/// Index of the first unlocked, not yet upgraded component before any locked one, or -1 when
	/// there is none. upgradeClick and confirmClick price and buy this index.
	/// </summary>
	private int nextLevel = -1;
	/// <summary>
	/// Last index before the first locked component or the group's end. For example, five
	/// components with index 3 locked give 2. It stays -1 if maxLevel never reaches either.
	/// </summary>
	private int maxAvailableLevel = -1;

	/// <summary>
	/// Captured in Start so that enableButton can restore what disableButton overwrites.
	/// </summary>
	private Color startButtonColor;
	private string startButtonText;

	/// <summary>
	/// OnEnable runs before the first Start, so this flag keeps refreshColors from running before
	/// the markers and the group exist.
	/// </summary>
	private bool isInited = false;

	void Start () {

		player = GameManager.Player;

		cmp = player.car.componentList.groups[upgradeIndex];


		GameObject sprite;
		UISprite sp;
		Vector3 pos = Vector3.zero;
		// start of false to stop on locked component
		bool stop = false;

		// Always creates maxLevel markers, even past the group's length. Levels after the first
		// locked one or beyond the components are drawn unavailable. For example, [upgraded, free,
		// locked, free] with maxLevel 6 gives upgraded, available, then four unavailable markers,
		// and sets nextLevel to 1.
		for (int i = 0; i < maxLevel; i ++) {
			sprite = GameObject.Instantiate (ui.levelSprite) as GameObject;
			sprite.transform.parent = ui.levelContainer.transform;
			sprite.transform.localScale = ui.levelSprite.transform.localScale;
			sprite.transform.localPosition = pos;
			pos.x += formats.levelSpriteOffset;

			sp = sprite.GetComponent<UISprite>();
			if(i < cmp.components.Length && stop == false){
				// if stop still false -> search for locked components state

				// component is locked - color red and stop checking the remaining ones
				if(cmp.components[i].isLocked){
					stop = true;
					if(maxAvailableLevel == -1){
						maxAvailableLevel = i - 1;
					}

					sp.color = formats.unavailableColor;
				}else{
					// is upgraded - color green
					if(cmp.components[i].isUpgraded){
						sp.color = formats.upgradedColor;
					}else{
						if(nextLevel == -1){
							nextLevel = i;
						}
						sp.color = formats.availableColor;
					}
				}
			}else{
				if(maxAvailableLevel == -1){
					maxAvailableLevel = i - 1;
				}
				sp.color = formats.unavailableColor;
			}

			upgradeSprites.Add (sprite);
		}
		// turn off original sprite
		NGUITools.SetActive (ui.levelSprite, false);

		// Read before disableButton can replace them.
		startButtonColor = ui.upgradeButtonBg.color;
		startButtonText = ui.upgradeText.text;

		// With no buyable level, the button shows the maximum texts and loses its collider.
		if (nextLevel == -1) {
			disableButton();
		}else{
			ui.upgradePrice.text = string.Format(formats.priceFormat, cmp.components[nextLevel].cash);
		}
		
		isInited = true;
		
	}

	void OnEnable(){
		if(isInited){
		refreshColors ();
		}
	}

	#region buttonsActions

	/// <summary>
	/// True swaps the upgrade button, markers and name for the confirm and cancel buttons and the
	/// confirm text, price and background. False restores the normal row.
	/// </summary>
	void toggleConfirm(bool state){
		NGUITools.SetActive (ui.upgradeButton, !state);
		NGUITools.SetActive (ui.confirmButton, state);
		NGUITools.SetActive (ui.cancelButton, state);


		NGUITools.SetActive (ui.levelContainer, !state);

		NGUITools.SetActive (ui.upgradeName.gameObject, !state);
		NGUITools.SetActive (ui.upgradeConfirmText.gameObject, state);
		NGUITools.SetActive (ui.upgradeConfirmPrice.gameObject, state);
		NGUITools.SetActive (ui.upgrageConfirmBg.gameObject, state);
	}

	public void upgradeClick(){
			toggleConfirm(true);
			// Relies on nextLevel being valid, which holds while the button still has its
			// collider.
			ui.upgradeConfirmPrice.text = string.Format(formats.priceFormat, cmp.components[nextLevel].cash);
	}

	public void confirmClick(){
		// With enough cash, the price is deducted, the level marked upgraded, the row redrawn, the
		// car data saved and the top panel reloaded. Otherwise the resource dialog is shown with
		// the price, and its callback marks the level upgraded and runs the same redraw, save and
		// reload.
		if (GameManager.Player.cash >= cmp.components [nextLevel].cash) {
						GameManager.Player.cash -= cmp.components [nextLevel].cash;
						cmp.components [nextLevel].isUpgraded = true;
						toggleConfirm (false);
						refreshColors ();

						player.car.saveData ();
						topPanel.loadFromPlayer ();
				} else {
					ResourceDialog.Singleton.showConfirm(Currency.Cash, cmp.components[nextLevel].cash, delegate{
						cmp.components [nextLevel].isUpgraded = true;
						toggleConfirm (false);
						refreshColors ();

						player.car.saveData ();
						topPanel.loadFromPlayer ();
					});
				}
	}

	public void cancelClick(){
		toggleConfirm (false);
	}
	#endregion

	/// <summary>
	/// Destroying the parent's BoxCollider stops the button from receiving clicks. enableButton
	/// adds a collider back through NGUITools when one is missing.
	/// </summary>
	private void disableButton(){
		ui.upgradeButtonBg.color = formats.buttonColorMax;
		ui.upgradeText.text = formats.maxText1;
		ui.upgradePrice.text = formats.maxText2;
		Destroy (ui.upgradeButtonBg.transform.parent.gameObject.GetComponent<BoxCollider> ());

	}

	private void enableButton(){
		ui.upgradeButtonBg.color = startButtonColor;
		ui.upgradeText.text = startButtonText;
		if (ui.upgradeButtonBg.transform.parent.gameObject.GetComponent<BoxCollider> () == null) {
			NGUITools.AddWidgetCollider (ui.upgradeButtonBg.transform.parent.gameObject);
		}

		// nextLevel is set only for indices inside the group, so this check holds whenever
		// refreshColors calls this method.
		if (nextLevel < cmp.components.Length) {
			ui.upgradePrice.text = string.Format(formats.priceFormat, cmp.components [nextLevel].cash);
		}

	}

	/// <summary>
	/// Repeats Start's coloring over the existing markers without creating new ones. It rereads the
	/// group from the player car and resets both indices, then picks the button state from the new
	/// nextLevel.
	/// </summary>
	private void refreshColors(){
		cmp = player.car.componentList.groups[upgradeIndex];

		nextLevel = -1;
		maxAvailableLevel = -1;

		GameObject sprite;
		UISprite sp;
		// start of false to stop on locked component
		
		bool stop = false;
		
		for (int i = 0; i < upgradeSprites.Count; i ++) {
			sprite = upgradeSprites[i];
			
			sp = sprite.GetComponent<UISprite>();
			if(i < cmp.components.Length && stop == false){
				// if stop still false -> search for locked components state
				
				// component is locked - color red and stop checking the remaining ones
				if(cmp.components[i].isLocked){
					stop = true;
					if(maxAvailableLevel == -1){
						maxAvailableLevel = i - 1;
					}
					
					sp.color = formats.unavailableColor;
				}else{
					// is upgraded - color green
					if(cmp.components[i].isUpgraded){
						sp.color = formats.upgradedColor;
					}else{
						if(nextLevel == -1){
							nextLevel = i;
						}
						sp.color = formats.availableColor;
					}
				}
			}else{
				if(maxAvailableLevel == -1){
					maxAvailableLevel = i - 1;
				}
				sp.color = formats.unavailableColor;
			}
		}
		if (nextLevel == -1) {
			disableButton ();
		} else {
			enableButton();
		}
	}

	[System.Serializable]
	public class UI
	{
		public UILabel upgradeName;
		public UILabel upgradeText;
		public UILabel upgradePrice;

		public UISprite upgradeButtonBg;

		public GameObject levelContainer;
		public GameObject levelSprite;

		public GameObject upgradeButton;
		public GameObject confirmButton;
		public GameObject cancelButton;

		public GameObject upgrageConfirmBg;
		public UILabel upgradeConfirmText;
		public UILabel upgradeConfirmPrice;
	}

	[System.Serializable]
	public class Formats
	{
		/// <summary>
		/// maxText1 and maxText2 go into the button text and price labels when no level can be
		/// bought.
		/// </summary>
		public string maxText1 = "MAXIMUM";
		public string maxText2 = "REACHED";
		/// <summary>
		/// Composite format with the price as argument 0; for example, 1500 gives $1500.
		/// </summary>
		public string priceFormat = "${0}";

		public Color upgradedColor;
		public Color availableColor;
		public Color unavailableColor;

		public Color buttonColorAvailable;
		public Color buttonColorMax;

		/// <summary>
		/// Local x distance between neighbouring level markers.
		/// </summary>
		public int levelSpriteOffset;
	}


}
