/*
 * Turns a car's health into visible damage and handles its death. Start pre-instantiates a wreck
 * and an explosion as separate, inactive scene objects and caches sibling components. Each frame,
 * Update maps missing health to smoke strength and passes health to every CarPartFeedback entry.
 * When smoke reaches 1, Update calls action, which shows the wreck and/or explosion at the car's
 * pose and deactivates the car. It then runs branch-specific cleanup depending on whether the car
 * has an enabled AIChase, an enabled Car, or neither. SetCarSkin may be called before or after
 * Start, because the skin is stored and applied whenever the wreck exists.
 */
using UnityEngine;


public class DamageFeedbackController : MonoBehaviour
{

	public enum Type
	{
		OnlyExplosion,
		OnlyWrack,
		ExplosionAndWrack,
		None,
	}

	public delegate void VoidDelegate();

	public GameObject explosionPrefab;
	public GameObject wreckPrefab;

	public Type 								type    	    = Type.ExplosionAndWrack;

	private AIEscape							_aIEscape;
	private SmokeController						_smoke;
	private Car 								_car;
	private HealthController					_healthController;
	private AIChase								_aiChase;


	public AIEscape aiEscape { get { return _aIEscape; } }

	public Car car { get { return _car; } }

	private SmokeController smoke { get { return _smoke; } }

	public HealthController healthController { get { return _healthController; } }
	
	public AIChase aiChase { get { return _aiChase; } }

	public VoidDelegate OnDeath;

	public CarPartFeedback[] carPartsFeedback;

	private ParticleSystem explosionParticleSystem;
	private GameObject     wreckInstance;
	public float           wreckImpactForce   = 10f;
	public Vector3         wreckVelocityDirection = Vector3.up;
	public Vector3         wreckAngularVelocity = Vector3.one;

	/// <summary>
	/// These hold the skin handed to SetCarSkin before Start. Start then reapplies them to the
	/// freshly created wreck.
	/// </summary>
	private CarSkin 								_currentWreckCarSkin;
	private CarSkin 								_defaultWreckCarSkin;

	void Start()
	{
		if (wreckPrefab != null)
		{
			// The wreck and explosion are instantiated without a parent, so they stay active when
			// action deactivates this GameObject.
			wreckInstance = Instantiate(wreckPrefab, transform.position, transform.rotation) as GameObject;
			SetCarSkin(_currentWreckCarSkin, _defaultWreckCarSkin);
			wreckInstance.SetActive(false);
		}
		
		if (explosionPrefab != null)
		{
			explosionParticleSystem = (Instantiate(explosionPrefab, transform.position, transform.rotation) as GameObject).GetComponent<ParticleSystem>();
			explosionParticleSystem.Stop();

			var explosionSound = explosionParticleSystem.GetComponent<FMODAudioPlayOneShot>();
			if (explosionSound != null) {

				// Setting the trigger to None keeps the sound from playing on its own trigger, so
				// that checkForExplosion can play it explicitly at death time.
				explosionSound.trigger = FMODAudioPlayOneShot.Trigger.None;
			}
		}
		
		_aIEscape = gameObject.GetComponent<AIEscape>();
		_smoke = transform.GetComponent<SmokeController>();
		_car = transform.GetComponent<Car>();
		_healthController = transform.GetComponent<HealthController>();
		_aiChase = gameObject.GetComponent<AIChase>();

		for(int i = 0; i < carPartsFeedback.Length; i++){

			carPartsFeedback[i].init();
		}
	}

	/// <summary>
	/// Deactivating the car last hides it after the wreck and explosion have been placed at its
	/// transform. Deactivation does not abort the calling Update, which keeps running its cleanup
	/// afterwards.
	/// </summary>
	public void action()
	{
		switch (type)
		{
			case Type.None:
			break;
			case Type.OnlyExplosion:
			checkForExplosion();
			break;
			case Type.OnlyWrack:
			wreckController();
			break;
			case Type.ExplosionAndWrack:
			wreckController();
			checkForExplosion();
			break;
		}

		gameObject.SetActive(false);
	}

	void Update(){
		
		
		if( smoke && healthController != null && healthController.enabled){
			
			
			// Missing health as a fraction. For example, with currentHealth 25 out of health 100
			// the strength is 1 - 0.25 = 0.75. It reaches 1 only when currentHealth is 0 or below.
			smoke.emissionStrength = 1 - healthController.currentHealth/healthController.health;

			if(smoke.emissionStrength >= 1 && _aiChase != null && _aiChase.enabled ){
					
					// In the chaser branch, health, smoke and the chaser are reset after
					// deactivation, so the same object can be reused later.
					action();
					
					_aiChase.reset(0);
					healthController.reset();
					smoke.reset();
					smoke.emissionStrength = 0;
					
				}else if(smoke.emissionStrength >= 1 && _car != null && _car.enabled ){
					
					action();
					
					CameraManager.Zoom.play(0);
					smoke.reset();
					
					if(gameObject.GetComponent<TimerBarController>()){
						gameObject.GetComponent<TimerBarController>().destroySelf();
					}
					
					smoke.emissionStrength = 0;
					
					// Only the first RivalEndSceneSummary found in the scene is told to end the
					// scene.
					RivalEndSceneSummary rivalEndSceneSummary = (RivalEndSceneSummary)FindObjectOfType(typeof(RivalEndSceneSummary));
					if(rivalEndSceneSummary){
						rivalEndSceneSummary.endScene(rivalEndSceneSummary.delay);
					}
					
					if(OnDeath != null)
						OnDeath();
				}else if(smoke.emissionStrength >= 1 ) {
					action();
					
					smoke.reset();
					
					if(gameObject.GetComponent<TimerBarController>()){
						gameObject.GetComponent<TimerBarController>().destroySelf();
					}
					
					smoke.emissionStrength = 0;
					
					if(OnDeath != null)
						OnDeath();
					
				}

			for(int i = 0; i < carPartsFeedback.Length; i++){
				
				// This loop runs every frame while health and smoke are present, including the
				// frame on which death was handled.
				carPartsFeedback[i].update(healthController.currentHealthInPercent);
			}
		}

		// This block is separate from the health logic and runs every frame for as long as the
		// escaper's challenge stays triggered.
		if(_aIEscape != null && _aIEscape.onChallengeTriggerd){
			GameManager.levelEnding = true;
			CameraManager.Zoom.play(0);
			GameManager.Pause.setState(false, 0.5f);
		}

	}

	private void checkForExplosion(){

		if (explosionParticleSystem != null) {
			
			explosionParticleSystem.Play();
			var explosionSound = explosionParticleSystem.GetComponent<FMODAudioPlayOneShot>();
			explosionParticleSystem.transform.position = transform.position;
			explosionParticleSystem.transform.rotation = transform.rotation;	

			if (explosionSound != null) {
				explosionSound.play();
			}
		}
	}	
	
	private void wreckController() {
		if (wreckInstance != null) {
			wreckInstance.SetActive(true);
			wreckInstance.transform.position = transform.position;
			wreckInstance.transform.rotation = transform.rotation;	
			// Each velocity axis is a random value from 0.8 to 8, so the wreck always moves in the
			// positive x, y and z directions.
			wreckInstance.GetComponent<Rigidbody>().velocity = new Vector3(Random.Range(0.1f, 1.0f), Random.Range(0.1f, 1.0f), Random.Range(0.1f, 1.0f)) * 8f;

			// A BreakableObject wreck is woken from sleep, and its own rigidbody is given the
			// configured direction times force, plus the configured spin.
			var breakableObj = wreckInstance.GetComponent<BreakableObject>();
			if (breakableObj != null)
			{
				breakableObj.sleepByStart = false;
				breakableObj.m_rigidbody.velocity = wreckVelocityDirection * wreckImpactForce;
				breakableObj.m_rigidbody.angularVelocity = wreckAngularVelocity;
			}
		}
	}	

	/// <summary>
	/// If the wreck is not instantiated yet, the skins are only stored, and Start applies them
	/// after instantiation.
	/// </summary>
	public void SetCarSkin(CarSkin _carSkin, CarSkin _aiCarDefaultSkin = null)
	{
		_currentWreckCarSkin = _carSkin;
		_defaultWreckCarSkin = _aiCarDefaultSkin;

		if (wreckInstance != null)
		{
			var component = wreckInstance.GetComponent<CarSkinController>();
			if (component != null)
			{
				component.SetCarSkin(_currentWreckCarSkin, _aiCarDefaultSkin);
			}
		}
	}
}
