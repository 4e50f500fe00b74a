/*
 * Wraps a PlayerCarPattern on a car GameObject and turns its saved upgrade data into physics and
 * damage settings. Start calls init, which caches sibling components and applies the selected
 * skin. Unless a CarDealerManager singleton exists, init then loads saved data and pushes stats
 * into the VehicleController, CrashHandler, HealthController, Nitro, rigidbody and
 * CruiseChaseController. Several stat getters walk a component group by fixed position (0 engine,
 * 1 grip, 2 impact, 3 acceleration, 4 nitro, the order CarData lists them) up to the saved
 * upgradedIndex and keep the last upgraded component's value. Those getters fall back to fields
 * that init caches, so init must run first.
 */
using UnityEngine;
using EVP;
using System;

public class Car : MGBaseClass
{

	public enum Type
	{
		Allrounder,
		Racer,
		Dozer,
		SuperCar,
		UltimateCar,
		Drifter,
	}

	public enum Tier
	{
		T1,
		T2,
		T3,
		T4,
		T5,
		T6,
		TX
	}

	/// <summary>
	/// Source of type, tier, price, names, component list and saved data; init dereferences it, so
	/// assign it before Start.
	/// </summary>
	public PlayerCarPattern pattern;

	public Car.Type type
	{
		get
		{
			return pattern.type;
		}
	}

	public Tier tier {
		get {
			return pattern.tier;
		}
	}

	public Price price
	{
		get
		{
			return pattern.price;
		}
	}

	/// <summary>
	/// The setter writes into pattern rather than keeping a separate list on this car.
	/// </summary>
	public CarComponentList componentList
	{
		get
		{
			return pattern.componentList;
		}
		set
		{
			pattern.componentList = value;
		}
	}

	public bool isPlayerCar;

	private VehicleController _vehicleController;
	private CrashHandler crashHandler;
	private CruiseChaseController chaseController;
	private HealthController _healthController;
	private HyperMode _hyperMode;
	private Nitro _nitro;
	private CarSkinController _carSkinController;
	private DamageFeedbackController _damageFeedbackController;

	public VehicleController vehicleController {
		get {
			return _vehicleController;
		}
		set {
			_vehicleController = value;
		}
	}

	public string fullName {
		get {
			return pattern.fullName;
		}
	}

	public string displayName
	{
		get
		{
			return pattern.displayName;
		}
	}

	/// <summary>
	/// World-space direction of the car's local X axis, not its Z axis.
	/// </summary>
	public Vector3 direction
	{
		get
		{
			return transform.TransformDirection(Vector3.right);
		}
	}

	public HyperMode hyperMode
	{
		get
		{
			return _hyperMode;
		}
	}

	/// <summary>
	/// Looks up Nitro on every access instead of returning the _nitro field that init caches.
	/// </summary>
	public Nitro nitro
	{
		get
		{
			return GetComponent<Nitro>();
		}
	}

	public int racePoints;

	void Start(){
		init ();
	}

	/// <summary>
	/// Components are cached first because getMaxImpact, getMaxDamage, getArmor and
	/// getSmashResistance read crashHandler, _healthController and chaseController as their
	/// fallbacks.
	/// </summary>
	public void init(){

		_vehicleController = transform.GetComponent<VehicleController> ();
		crashHandler = transform.GetComponent<CrashHandler> ();
		chaseController = GetComponent<CruiseChaseController> ();
		_healthController = GetComponent<HealthController> ();
		_hyperMode = GetComponent<HyperMode> ();
		_nitro = GetComponent<Nitro> ();
		_carSkinController = GetComponent<CarSkinController> ();
		_damageFeedbackController = GetComponent<DamageFeedbackController> ();

		// The skin is applied even when init returns early below; the damage feedback controller
		// gets the same skin so both stay in step.
		if (_carSkinController != null) {
			CarSkin _selectedSkin = pattern.getSelectedCarSkin ();
			_carSkinController.SetCarSkin (_selectedSkin);
			if (_damageFeedbackController != null) {
				_damageFeedbackController.SetCarSkin (_selectedSkin);
			}
		} 


		// With a CarDealerManager singleton in the scene, init stops here: no saved data is loaded
		// and the controllers keep their own values.
		if (CarDealerManager.Singleton != null)
			return;

		// A pattern whose model is Tutorial skips the database load and uses whatever data the
		// pattern already holds.
		if (pattern.model != "Tutorial") {
			loadDataFromDB ();
		}

		// When the player's ignoreCarPattern flag is set, the physics and damage components keep
		// their own values.
		if (pattern != null && !GameManager.Player.ignoreCarPattern) {
			_vehicleController.motorMax = getEngineMotorMax ();
			_vehicleController.maxSpeed = getEngineMaxSpeed ();
			_vehicleController.frontSidewaysGrip = getGrip ();
			// Rear grip copies front grip, so both axles use the single grip value.
			_vehicleController.rearSidewaysGrip = _vehicleController.frontSidewaysGrip;
			_vehicleController.sidewaysDriftFriction = getGripFriction ();

			// The crash range becomes minDamage 0 to getMaxDamage and impact force 1 to
			// getMaxImpact; each getter's fallback is the CrashHandler's current value, read
			// before it is overwritten here.
			crashHandler.minDamage = 0f;
			crashHandler.maxDamage = getMaxDamage ();
			crashHandler.ToMinImpactForce = 1f;
			crashHandler.ToMaxImpactForce = getMaxImpact ();

			_healthController.armorPercent = getArmor ();

			_nitro.properties = getNitroProperties ();
			// Rigidbody mass comes straight from the pattern, not from the components.
			m_rigidbody.mass = pattern.mass;

			chaseController.DamageResistance = getSmashResistance ();
		}
	}

	#region Nitro Properties

	#endregion

	#region Health System Properties

	/// <summary>
	/// Reads and writes crashHandler.maxDamage directly, so init must have cached crashHandler.
	/// </summary>
	public float CurrentDamage
	{
		get
		{
			return crashHandler.maxDamage;
		}
		set
		{
			crashHandler.maxDamage = value;
		}
	}

	#endregion

	#region Setter Funcions

	public int getHP ()
	{
		return pattern.getHP ();
	}

	public float getEngineMotorMax (int offest = 0)
	{
		return pattern.getEngineMotorMax (offest);
	}

	/// <summary>
	/// Starts at 23.5 and walks engine components 0 through the saved upgradedIndex; each upgraded
	/// one overwrites the result, so the last upgraded wins. offest shifts the read index, clamped
	/// to the group. Example: upgradedIndex 2 with components 0 to 2 upgraded, a 4-entry group and
	/// offest 2 gives index 4, clamped to 3. With upgradedIndex -1, the CarData default, the loop
	/// does not run and 23.5 is returned.
	/// </summary>
	public float getEngineMaxSpeed (int offest = 0)
	{
		float maxSpeed = 23.5f;

		CarData data = getData ();

		// Count > 0 only proves entry 0 exists, which is the only entry read here.
		if (data.componentUpgrades.Count > 0) {
			for (int i = 0; i < data.componentUpgrades [0].upgradedIndex + 1; i++) {
				if (componentList.groups [0].components [i].isUpgraded) {
					int index = i + offest;

					if (index > componentList.groups [0].components.Length - 1) {
						index = componentList.groups [0].components.Length - 1;
					}

					if (index < 0) {
						index = 0;
					}

					maxSpeed = componentList.groups [0].components [index].maxSpeed;
				}
			}
		}

		return maxSpeed;
	}	

	public float getGripFriction ()
	{		
		return pattern.getGripFriction ();
	}

	public float getGrip (int offest = 0)
	{			
		return pattern.getGrip (offest);
	}

	/// <summary>
	/// Same walk as getEngineMaxSpeed over the impact group (2), without an offset; the fallback is
	/// the CrashHandler's current ToMaxImpactForce.
	/// </summary>
	public float getMaxImpact ()
	{
		float maxImpact = crashHandler.ToMaxImpactForce;

		CarData data = getData ();

		// Count > 0 does not by itself prove entry 2 exists; CarData's constructor adds eight
		// entries, which covers it.
		if (data.componentUpgrades.Count > 0) {
			for (int i = 0; i < data.componentUpgrades [2].upgradedIndex + 1; i++) {
				if (componentList.groups [2].components [i].isUpgraded) {
					maxImpact = componentList.groups [2].components [i].maxImpact;
				}
			}
		}

		return maxImpact;
	}

	/// <summary>
	/// Same clamped-offset walk as getEngineMaxSpeed, but over the impact group and returning
	/// maxDamage; the fallback is the CrashHandler's current maxDamage.
	/// </summary>
	public float getMaxDamage (int offest = 0)
	{
		float maxImpact = crashHandler.maxDamage;

		CarData data = getData ();

		if (data.componentUpgrades.Count > 0) {
			for (int i = 0; i < data.componentUpgrades [2].upgradedIndex + 1; i++) {
				if (componentList.groups [2].components [i].isUpgraded) {
					int index = i + offest;

					if (index > componentList.groups [2].components.Length - 1) {
						index = componentList.groups [2].components.Length - 1;
					}

					if (index < 0) {
						index = 0;
					}

					maxImpact = componentList.groups [2].components [index].maxDamage;
				}
			}
		}

		return maxImpact;
	}

	/// <summary>
	/// Same clamped-offset walk over the impact group, returning armor; the fallback is the
	/// HealthController's current armorPercent.
	/// </summary>
	public float getArmor (int offest = 0)
	{
		float armor = _healthController.armorPercent;

		CarData data = getData ();

		if (data.componentUpgrades.Count > 0) {
			for (int i = 0; i < data.componentUpgrades [2].upgradedIndex + 1; i++) {
				if (componentList.groups [2].components [i].isUpgraded) {
					int index = i + offest;

					if (index > componentList.groups [2].components.Length - 1) {
						index = componentList.groups [2].components.Length - 1;
					}

					if (index < 0) {
						index = 0;
					}

					armor = componentList.groups [2].components [index].armor;
				}
			}
		}

		return armor;
	}

	public NitroProperties getNitroProperties (int offest = 0)
	{
		return pattern.getNitroProperties (offest);
	}

	#endregion

	#region MAX COMPONENTS

	/// <summary>
	/// Returns the engine component just before the first locked one, or the last component when
	/// none is locked. The loop runs to Length inclusive so the i &gt;= localCount branch handles
	/// the all-unlocked case. Example: open, open, locked, locked returns index 1. The four methods
	/// below do the same for groups 3, 4, 1 and 2.
	/// </summary>
	public CarComponent getEngineMaxComponent ()
	{
		for (int i = 0; i < componentList.groups [0].components.Length + 1; i++) {
			int localCount = componentList.groups [0].components.Length;

			if (i >= localCount) {
				return componentList.groups [0].components [localCount - 1];
			}

			if (componentList.groups [0].components [i].isLocked) {
				return componentList.groups [0].components [i - 1];
			}
		}

		return componentList.groups [0].components [componentList.groups [0].components.Length - 1];
	}

	public CarComponent getAccelerationMaxComponent ()
	{
		for (int i = 0; i < componentList.groups [3].components.Length + 1; i++) {
			int localCount = componentList.groups [3].components.Length;

			if (i >= localCount) {
				return componentList.groups [3].components [localCount - 1];
			}

			if (componentList.groups [3].components [i].isLocked) {
				return componentList.groups [3].components [i - 1];
			}
		}

		return componentList.groups [3].components [componentList.groups [3].components.Length - 1];
	}

	public CarComponent getNitroMaxComponent ()
	{
		for (int i = 0; i < componentList.groups [4].components.Length + 1; i++) {
			int localCount = componentList.groups [4].components.Length;

			if (i >= localCount) {
				return componentList.groups [4].components [localCount - 1];
			}

			if (componentList.groups [4].components [i].isLocked) {
				return componentList.groups [4].components [i - 1];
			}
		}

		return componentList.groups [4].components [componentList.groups [4].components.Length - 1];
	}

	public CarComponent getGripMaxComponent ()
	{
		for (int i = 0; i < componentList.groups [1].components.Length + 1; i++) {
			int localCount = componentList.groups [1].components.Length;

			if (i >= localCount) {
				return componentList.groups [1].components [localCount - 1];
			}

			if (componentList.groups [1].components [i].isLocked) {
				return componentList.groups [1].components [i - 1];
			}
		}

		return componentList.groups [1].components [componentList.groups [1].components.Length - 1];
	}

	public CarComponent getImpactMaxComponent ()
	{
		for (int i = 0; i < componentList.groups [2].components.Length + 1; i++) {
			int localCount = componentList.groups [2].components.Length;

			if (i >= localCount) {
				return componentList.groups [2].components [localCount - 1];
			}

			if (componentList.groups [2].components [i].isLocked) {
				return componentList.groups [2].components [i - 1];
			}
		}

		return componentList.groups [2].components [componentList.groups [2].components.Length - 1];
	}

	/// <summary>
	/// The Global max getters ignore lock state and return the group's last component.
	/// </summary>
	public CarComponent getGlobalEngineMaxComponent ()
	{
		return componentList.groups [0].components [componentList.groups [0].components.Length - 1];
	}

	public CarComponent getGlobalAccelarationMaxComponent ()
	{
		return componentList.groups [3].components [componentList.groups [3].components.Length - 1];
	}

	public CarComponent getGlobalGripMaxComponent ()
	{
		return componentList.groups [1].components [componentList.groups [1].components.Length - 1];
	}

	public CarComponent getGlobalImpactMaxComponent ()
	{
		return componentList.groups [2].components [componentList.groups [2].components.Length - 1];
	}

	public CarComponent getGlobalNitroMaxComponent ()
	{
		return componentList.groups [4].components [componentList.groups [4].components.Length - 1];
	}

	#endregion

	#region MIN COMPONENTS

	/// <summary>
	/// The Global min getters return the group's first component; an empty group throws an index
	/// exception.
	/// </summary>
	public CarComponent getGlobalEngineMinComponent ()
	{
		return componentList.groups [0].components [0];
	}

	public CarComponent getGlobalNitroMinComponent ()
	{
		return componentList.groups [4].components [0];
	}

	public CarComponent getGlobalAccelerationMinComponent ()
	{
		return componentList.groups [3].components [0];
	}

	public CarComponent getGlobalGripMinComponent ()
	{
		return componentList.groups [1].components [0];
	}

	public CarComponent getGlobalImpactMinComponent ()
	{
		return componentList.groups [2].components [0];
	}

	#endregion

	#region Smash properties

	/// <summary>
	/// Same walk as getMaxImpact over the impact group, returning smashResistance; the fallback is
	/// the chase controller's current DamageResistance.
	/// </summary>
	public float getSmashResistance ()
	{
		float smashResistance = chaseController.DamageResistance;

		CarData data = getData ();

		if (data.componentUpgrades.Count > 0) {
			for (int i = 0; i < data.componentUpgrades [2].upgradedIndex + 1; i++) {
				if (componentList.groups [2].components [i].isUpgraded) {
					smashResistance = componentList.groups [2].components [i].smashResistance;
				}
			}
		}

		return smashResistance;
	}

	#endregion

	/// <summary>
	/// Adds the cash of every component from 0 through upgradedIndex in each group to the base
	/// price. Example: base 1000 and engine upgradedIndex 1 with component cash 100 and 200 gives
	/// 1300, plus other groups. Entries at -1 add nothing, but any entry at 0 or above needs a
	/// group at the same position.
	/// </summary>
	public float getCashWithUpgrades ()
	{
		float cash = price.cash;
		CarData data = getData ();

		for (int i = 0; i < data.componentUpgrades.Count; i++) {
			for (int j = 0; j < data.componentUpgrades [i].upgradedIndex + 1; j++) {

				cash += (componentList.groups [i].components [j].cash);
			}
		}

		return cash;
	}

	/// <summary>
	/// Returns the player_car_player_id of the first row that is not the local player's; with a
	/// null table or only local rows it returns the fixed default string.
	/// </summary>
	public string getOpponentID (MGDataTable _playerCarTable)
	{

		string carPlayerID = "1111111111111";

		if (_playerCarTable != null) {
			MGRow[] _rowCar = _playerCarTable.getAllRows ();
			for (int j = 0; j < _rowCar.Length; j++) {
				if (_rowCar [j].getCell ("player_car_player_id").value != PlayerLocalData.ID) {
					carPlayerID = _rowCar [j].getCell ("player_car_player_id").value;
					return carPlayerID;
				} 
			}
		}

		return carPlayerID;
	}

	#region Research

	public ResearchTopic getLastUnresearchedResearchTopic (string _category)
	{
		CarComponentGroup group = null;

		// The search does not stop, so the last group with a matching category is used.
		for (int i = 0; i < componentList.groups.Length; i++) {
			if (componentList.groups [i].category == _category) {
				group = componentList.groups [i];
			}
		}

		if (group == null)
			return null;

		// Inside the loop i never equals Length, so upgraded components are always skipped; the
		// first non-upgraded one decides: locked gives null, otherwise its research topic. A group
		// with every component upgraded also gives null.
		for (int i = 0; i < group.components.Length; i++) {
			var component = group.components [i];

			if (component.isUpgraded && i != group.components.Length) {
				continue;
			} else if (component.isLocked || (component.isUpgraded && i == group.components.Length)) {
				break;
			} else {
				return component.researchTopic;
			}
		}

		return null;
	}

	/// <summary>
	/// Returns the research topic of the component before the first one that is locked and not
	/// upgraded, ignoring index 0; with none, the last component's topic. Example: upgraded, open,
	/// locked gives index 1's topic. A missing or empty group gives null.
	/// </summary>
	public ResearchTopic getLastResearchTopic (string _category)
	{
		CarComponentGroup group = null;

		for (int i = 0; i < componentList.groups.Length; i++) {
			if (componentList.groups [i].category == _category) {
				group = componentList.groups [i];
			}
		}

		if (group == null || group.components.Length == 0)
			return null;
		

		for (int i = 0; i < group.components.Length; i++) {
			var component = group.components [i];

			if (component.isLocked && (!component.isUpgraded && i > 0)) {
				return group.components [i - 1].researchTopic;
			}
		}

		return group.components [group.components.Length - 1].researchTopic;
	}

	#endregion

	public CarData getData ()
	{
		return pattern.getData ();
	}

	public void loadDataFromDB ()
	{
		pattern.loadDataFromDB (string.Empty);
	}

	/// <summary>
	/// Tutorial-model cars are never saved, matching init, which never loads them.
	/// </summary>
	public void saveData ()
	{
		if (pattern.model != "Tutorial") {
			pattern.saveData (string.Empty);
		}
	}

	/// <summary>
	/// Sets the data on the pattern directly; nothing is read from storage.
	/// </summary>
	public void loadData (CarData _data)
	{
		pattern.setData (_data);
	}

	public CarComponent getComponent (string category, int index)
	{
		return pattern.getComponent (category, index);
	}

	public void destroySelf ()
	{
		GameObject.Destroy (gameObject);
	}

	public void moveTo (Vector3 _position)
	{
		transform.position = _position;
	}

	public void moveTo (Vector3 _position, Quaternion _rotation)
	{
		transform.position = _position;
		transform.rotation = _rotation;
	}

	/// <summary>
	/// No-op without a CarSkinController; the damage feedback controller, if present, gets the same
	/// skin.
	/// </summary>
	public void setCarSkin (CarSkin _skin)
	{
		if (_carSkinController == null)
			return;

		_carSkinController.SetCarSkin (_skin);
		if (_damageFeedbackController != null) {
			_damageFeedbackController.SetCarSkin (_skin);
		}
	}

	/// <summary>
	/// Reapplies the pattern's selected skin using the same steps init runs.
	/// </summary>
	public void setCarSkin ()
	{
		if (_carSkinController == null)
			return;

		CarSkin _selectedSkin = pattern.getSelectedCarSkin ();
		_carSkinController.SetCarSkin (_selectedSkin);
		if (_damageFeedbackController != null) {
			_damageFeedbackController.SetCarSkin (_selectedSkin);
		}
	}

	/// <summary>
	/// SuperCar, UltimateCar and unknown values get an empty name, so callers must handle a missing
	/// icon; Dozer maps to the muscle sprite.
	/// </summary>
	public static string GetTypeIconSpriteName (Car.Type type)
	{
		switch (type) {
		case Car.Type.Allrounder:
			return "type_allrounder";
		case Car.Type.Dozer:
			return "type_muscle";
		case Car.Type.Racer:
			return "type_racer";
		case Car.Type.SuperCar:
			return string.Empty;
		case Car.Type.UltimateCar:
			return string.Empty;
		case Car.Type.Drifter:
			return "type_drifter";
		default:
			return string.Empty;
		}
	}
}
