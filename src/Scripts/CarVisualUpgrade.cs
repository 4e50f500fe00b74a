/*
 * Shows each of three optional part objects only while the player's current car has the matching
 * component upgrade at its final level. It rechecks on Start and whenever an upgrade or
 * car-selection event arrives. Listeners are added in OnEnable and removed in OnDisable, so a
 * disabled object reacts to neither event.
 */
using UnityEngine;

public class CarVisualUpgrade : MonoBehaviour
{
	public GameObject engine;
	public GameObject grip;
	public GameObject armor;

	void Start ()
	{	
		checkVisuals();
	}
	
	void OnEnable() 
	{
		Events.instance.AddListener<ComponentUpgradeEvent>(OnComponentUpgrade);
		Events.instance.AddListener<CarSelectedEvent>(OnCarSelected);
	}
	
	void OnDisable() 
	{
		Events.instance.RemoveListener<ComponentUpgradeEvent>(OnComponentUpgrade);
		Events.instance.RemoveListener<CarSelectedEvent>(OnCarSelected);
	}
	
	void OnComponentUpgrade(ComponentUpgradeEvent e) 
	{
		checkVisuals();
	}
	
	void OnCarSelected(CarSelectedEvent e) 
	{
		checkVisuals();		
	}

	void checkVisuals()
	{
		CarData carData = GameManager.Player.car.getData();	

		if (engine)
			engine.SetActive(carData.componentUpgrades[0].upgradedIndex != -1 && carData.componentUpgrades[0].upgradedIndex + 1 == carData.componentUpgrades[0].max);

		if (grip)
			grip.SetActive(carData.componentUpgrades[1].upgradedIndex != -1 && carData.componentUpgrades[1].upgradedIndex + 1 == carData.componentUpgrades[1].max);

		if (armor)
			armor.SetActive(carData.componentUpgrades[2].upgradedIndex != -1 && carData.componentUpgrades[2].upgradedIndex + 1 == carData.componentUpgrades[2].max);
	}
}
