/*
 * Builds one button per car tier from a hidden template and greys out tiers above the tier of the
 * player's highest purchased car. Clicking an enabled tier either raises a dialog whose action
 * sends the car dealer to a car of that tier, or, when the current car is already that tier,
 * starts the season and tells the controller to switch views.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.Assertions;

public class PVPTierSelector : MonoBehaviour {
    public PVPSeasonUIController pvpSeasonUIController;

	public UIGrid		grid;
	public GameObject	clone;
	private List<PVPTierSelectorItem> _items = new List<PVPTierSelectorItem>();

	private void init()
	{
		clone.SetActive(true);

		PlayerCarHolder highestCarHolder = GameManager.Player.carCollectionInstance.getHighestTierPurchasedHolder;
		Car.Tier tier = highestCarHolder.patternInstance.tier;

		PVPTierSelectorItem item = null;
		// Enum values are read as ints and the loop stops at the first value above 3, so only
		// tiers with values up to 3 get buttons.
		foreach(int i in Enum.GetValues(typeof(Car.Tier)))
		{
			if(i > 3) break; //temporary upto tier 3 cars

			GameObject obj = Instantiate(clone, clone.transform.position, clone.transform.rotation) as GameObject;
			obj.transform.parent = grid.transform;
			obj.transform.localScale = clone.transform.localScale;

			item = obj.GetComponent<PVPTierSelectorItem>();
			item.carTier = (Car.Tier)i;
			if(tier < item.carTier)
			{
				item.isEnabled = false;
			}
            _items.Add(item);


		}			
		clone.SetActive(false);
		grid.Reposition();
	}

	private void OnEnable()
	{
		if(_items.Count == 0)
		{
			init();
		}

		PlayerCarHolder highestCarHolder = GameManager.Player.carCollectionInstance.getHighestTierPurchasedHolder;
		Car.Tier tier = highestCarHolder.patternInstance.tier;

		for(int i=0; i<_items.Count; i++)
		{
			UIEventListener.Get(_items[i].gameObject).onClick += OnClick;
			// Enabled state is checked again on every enable because the player's highest
			// purchased tier can change after init.
			_items[i].isEnabled = tier >= _items[i].carTier;
		}
	}

	private void OnDisable()
	{
		for(int i=0; i<_items.Count; i++)
		{
			UIEventListener.Get(_items[i].gameObject).onClick -= OnClick;
		}
	}
	
	private void OnClick(GameObject obj)
	{
		PVPTierSelectorItem item = obj.GetComponent<PVPTierSelectorItem>();

        if (!item.isEnabled)
        {
            return;
        }

        if(GameManager.Player.car.tier != item.carTier)
        {
            // The dialog's action is replaced on every click, so only the latest clicked tier is
            // passed to the car dealer.
            PVPSeasonManager.Singleton.tierSelectorDialog.action = () =>
            {
                CarDealerManager.Singleton.next(item.carTier, true);
            };

            Events.instance.Raise(PVPSeasonManager.Singleton.tierSelectorDialog);
        }
        else
        {
            Car.Tier tier = item.carTier;
            PVPSeasonManager.Singleton.startSeason(tier);
			pvpSeasonUIController.checkSwitchView();
        }
	}
	public bool isActive
	{
		get{return gameObject.activeSelf;}
		set{gameObject.SetActive(value);}
	}
}
