/*
 * Serializable save data for a car: one upgrade record per component slot and the purchase and
 * selection state of each skin.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class CarData
{
	public List<ComponentData> componentUpgrades = new List<ComponentData> ();
	public List<CarSkinData> carSkins = new List<CarSkinData>();

	/// <summary>
	/// Eight slots start at -1, meaning nothing is upgraded. Car reads slot positions 0 to 4 as
	/// engine, grip, impact, acceleration and nitro, so new slots belong at the end to keep those
	/// positions.
	/// </summary>
	public CarData ()
	{
		//Engine upgrade
		componentUpgrades.Add (new ComponentData (-1, -1));

		//Grip upgrade
		componentUpgrades.Add (new ComponentData (-1, -1));

		//Impact upgrade
		componentUpgrades.Add (new ComponentData (-1, -1));

		//Acceleration upgrade
		componentUpgrades.Add (new ComponentData (-1, -1));

		//Nitro upgrade
		componentUpgrades.Add (new ComponentData (-1, -1));

		componentUpgrades.Add (new ComponentData (-1, -1));

		componentUpgrades.Add (new ComponentData (-1, -1));

		componentUpgrades.Add (new ComponentData (-1, -1));
	}
}

[Serializable]
public class ComponentData
{
	/// <summary>
	/// Car's loops run through upgradedIndex inclusive, so -1 means no component is upgraded.
	/// </summary>
	public int upgradedIndex = -1;
	public int max = -1;

	public ComponentData ()
	{
	}

	public ComponentData (int upgradedIndex, int max)
	{
		this.upgradedIndex = upgradedIndex;
		this.max = max;
	}
}

[Serializable]
public class CarSkinData
{
	public string id;
	public bool isPurchased;
	public bool isSelected;
	public CarSkinData(){}
	public CarSkinData(bool isPurchased, bool isSelected, string id){
		this.isPurchased = isPurchased;
		this.isSelected = isSelected;
		this.id = id;
	}
}
