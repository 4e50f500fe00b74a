/*
 * Fills labels and sprites with the current car's name, tier, power and type icon. It refreshes on
 * Start, on enable, on car selection and on component upgrades, and does nothing while the player
 * has no car.
 */
using UnityEngine;

public class UICarinfo: MonoBehaviour {
	
	public UILabel carName;
	public UISprite carTier;
	public UILabel carPower;
	public UISprite carType;

	// Use this for initialization
	void Start () {
		updateCarInfo();
	}

	void OnEnable() {
		updateCarInfo();
		Events.instance.AddListener<CarSelectedEvent>(OnCarSelected);
		Events.instance.AddListener<ComponentUpgradeEvent>(OnComponentUpgrade);

	}

	void OnDisable() {
		Events.instance.RemoveListener<CarSelectedEvent>(OnCarSelected);
		Events.instance.RemoveListener<ComponentUpgradeEvent>(OnComponentUpgrade);
	}

	void OnCarSelected (CarSelectedEvent e){
		updateCarInfo();
	}

	void OnComponentUpgrade(ComponentUpgradeEvent e){
		updateCarInfo();
	}

	void updateCarInfo(){
		Player player = GameManager.Player;
		
		if(player.car == null)
			return;
		
		carName.text = player.car.displayName;
		// The tier value's text is used directly as the sprite name.
		carTier.spriteName = player.car.tier.ToString();
		carPower.text = player.car.getHP().ToString();
		carType.spriteName = Car.GetTypeIconSpriteName(player.car.type);
	}



}
