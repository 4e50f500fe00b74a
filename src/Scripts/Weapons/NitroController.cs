/*
 * Applies nitro boosts to the sibling EVP.VehicleController and restores its original handling
 * afterwards. Start waits two end-of-frames before taking the baseline max speed, motor max and
 * front grip. NitroStartEvent and NitroStopEvent from this object's own Nitro apply or undo the
 * boost. Update also restores the baseline whenever nitro is off but max speed differs from it.
 */
using UnityEngine;
using System.Collections;

public class NitroController : MonoBehaviour {

	private float initialMaxSpeed;
	private float initialMotorMax;
	private float initialFrontSidewaysGrip;
	private bool isInitialized = false;

	private EVP.VehicleController _vehicleController;

	/// <summary>
	/// Lazy lookup, so the property works even if it is first read before Start.
	/// </summary>
	public EVP.VehicleController vehicleController
	{
		get 
		{ 
			if (_vehicleController == null)
			{
				_vehicleController = GetComponent<EVP.VehicleController>();
			}
			return _vehicleController;
		}
	}

	private Nitro _nitro;
	
	public Nitro nitro
	{
		get 
		{ 
			if (_nitro == null)
			{
				_nitro = GetComponent<Nitro>();
			}
			return _nitro;
		}
	}

	private bool isStarted = false;

	IEnumerator Start()
	{
		yield return new WaitForEndOfFrame();

		yield return new WaitForEndOfFrame();

		init ();

	}
	private void init(){

		initialMaxSpeed = vehicleController.maxSpeed;
		initialMotorMax = vehicleController.motorMax;
		initialFrontSidewaysGrip = vehicleController.frontSidewaysGrip;
		isInitialized = true;
	}

	void reset(){

		isStarted = false;

		vehicleController.maxSpeed = initialMaxSpeed;
		vehicleController.motorMax = initialMotorMax;
		vehicleController.frontSidewaysGrip = initialFrontSidewaysGrip;

	}

	void Update() {

		// Whenever nitro is off, this also reverts max speed, motor max and grip changes made by
		// any other code, as soon as max speed moves off the baseline.
		if(isInitialized && !nitro.isOn && initialMaxSpeed != vehicleController.maxSpeed) {

			reset();
		}
	}

	void OnEnable(){
	
		Events.instance.AddListener<NitroStartEvent>(OnNitroStart);
		Events.instance.AddListener<NitroStopEvent>(OnNitroStop);
	}
	
	void OnDisable(){
		
		Events.instance.RemoveListener<NitroStartEvent>(OnNitroStart);
		Events.instance.RemoveListener<NitroStopEvent>(OnNitroStop);
	}
	
	void OnNitroStart (NitroStartEvent e){

		if(e.sender.gameObject != gameObject) return;
		if(!e.sender.isActive) return;

		// isStarted stops repeated start events from compounding the multipliers until reset
		// clears it.
		if(isStarted) return;
		
		isStarted = true;

		// The speed and motor boosts scale with how full the nitro is. For example, maxSpeedBoost
		// 0.5 at half capacity gives a factor of 1 + 0.5 × 0.5 = 1.25. The grip boost does not
		// depend on capacity.
		vehicleController.maxSpeed *= 1 + e.sender.maxSpeedBoost * (e.sender.capacity/e.sender.properties.maxCapacity);
		vehicleController.motorMax *= 1 + e.sender.motorMaxBoost * (e.sender.capacity/e.sender.properties.maxCapacity);
		vehicleController.frontSidewaysGrip *= 1 + e.sender.gripBoost;

		if(e.sender.gameObject.GetComponent<AIBoss>() != null){
			vehicleController.frontSidewaysGrip *= 1.5f;
		}
	}

	void OnNitroStop (NitroStopEvent e){
		
		if(e.sender.gameObject != gameObject) return;
		
		reset();
	}
}
