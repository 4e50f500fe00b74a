using UnityEngine;
using System;
using System.Collections.Generic;


/// <summary>
/// Builds maxLevel level pips for one upgrade group and colours each pip by the state of its
/// component.
/// </summary>
public class CarDealerUpgradesStateAction : MonoBehaviour
{
	private CarDealerManager carDealerManager;
	public Trigger trigger;
	public Action action = Action.Refresh;

	public GameObject levelContainer;
	public GameObject levelSprite;
	/// <summary>
	/// Horizontal spacing between pips in local units. For example, 35 puts pip 3 at x = 105.
	/// </summary>
	public float levelSpriteOffset = 35;

	// id of upgrade category (Engine, Body, Intake...)
	public int upgradeIndex;
	// how many upgrade versions can be on that category (5, 10, 15,...)
	public int maxLevel = 15;
	
	public Color upgradedColor;
	public Color availableColor;
	public Color unavailableColor;

	//references just for quicker code 
	private CarComponentGroup cmp;
	private List<GameObject> upgradeSprites = new List <GameObject>();

	#region Trigger Events
	void OnHover (bool isOver)
	{
		if (enabled) {
			if ((isOver && trigger == Trigger.OnMouseOver)
				|| (!isOver && trigger == Trigger.OnMouseOut)) {
				actions ();					
			}
		}
	}
	
	void OnPress (bool isPressed)
	{	
		if (enabled) {
			if ((isPressed && trigger == Trigger.OnPress)
				|| (!isPressed && trigger == Trigger.OnRelease)) {
				actions ();
			}
		} 
	}
	
	void OnClick ()
	{
		if (enabled) {
			if (trigger == Trigger.OnClick) {
				actions ();
			}
		}
	}
	
	void Start ()
	{
		carDealerManager = FindObjectOfType<CarDealerManager> ();

		if(enabled)
		{
			if (trigger == Trigger.OnStart) {
				actions ();
			}
		}
	}
	
	/// <summary>
	/// On first enable this runs before Start, while carDealerManager is still null. init looks the
	/// manager up itself, and refresh returns early.
	/// </summary>
	void OnEnable ()
	{
		if(trigger == Trigger.OnEnable){
			actions();
		}
	}
	
	void OnDisable ()
	{
		if(trigger == Trigger.OnDisable){
			actions();
		}
	}
	
	#endregion
	
	void actions ()
	{
		switch (action) {
		case Action.Init:
			init();
			break;
		case Action.Refresh:
			refresh();
			break;
		}
	}

	/// <summary>
	/// Every call instantiates maxLevel new pips and appends them to upgradeSprites. upgradeIndex
	/// must be a valid group index.
	/// </summary>
	public void init(){
		if (carDealerManager == null) carDealerManager = FindObjectOfType<CarDealerManager> ();
		cmp = carDealerManager.player.car.componentList.groups[upgradeIndex];

		GameObject sprite;
		UISprite sp;
		Vector3 pos = Vector3.zero;
		// start of false to stop on locked component

		bool stop = false;

		// A pip is unavailable if it comes at or after the first locked component, or past
		// components.Length. For example, components upgraded, free, locked, free with maxLevel 5
		// give upgraded, available, then three unavailable pips.
		for (int i = 0; i < maxLevel; i ++) {
			sprite = GameObject.Instantiate (levelSprite) as GameObject;
			// Scale and position are set after parenting, so they apply in the container's local
			// space.
			sprite.transform.parent = levelContainer.transform;
			sprite.transform.localScale = levelSprite.transform.localScale;
			sprite.transform.localPosition = pos;
			pos.x += levelSpriteOffset;

			sp = sprite.GetComponent<UISprite>();
			if(i < cmp.components.Length && stop == false){
				// if stop still false -> search for locked components state

				// component is locked - color red and stop checking the remaining ones
				if(cmp.components[i].isLocked){
					stop = true;
					sp.color = unavailableColor;
				}else{

					// is upgraded - color green
					if(cmp.components[i].isUpgraded){
						sp.color = upgradedColor;
					}else{
						sp.color = availableColor;
					}
				}
			}else{
				// sets red for all remaining sloots
				sp.color = unavailableColor;
			}
			upgradeSprites.Add (sprite);
		}
		// turn off original sprite
		NGUITools.SetActive (levelSprite, false);
	}

	/// <summary>
	/// Recolours existing pips only. It does nothing before a manager is found or before init has
	/// created pips.
	/// </summary>
	public void refresh(){
		if(carDealerManager == null) {
			return;
		}
		
		cmp = carDealerManager.player.car.componentList.groups[upgradeIndex];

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
					sp.color = unavailableColor;
				}else{
					// is upgraded - color green
					if(cmp.components[i].isUpgraded){
						sp.color = upgradedColor;
					}else{
						sp.color = availableColor;
					}
				}
			}else{
				// sets red for all remaining sloots
				sp.color = unavailableColor;
			}
		}

	}

	public enum Action
	{
		Init,
		Refresh
	}

	
	public enum Trigger
	{
		OnClick,
		OnMouseOver,
		OnMouseOut,
		OnPress,
		OnRelease,
		OnStart,
		OnEnable,
		OnDisable
	}

}
