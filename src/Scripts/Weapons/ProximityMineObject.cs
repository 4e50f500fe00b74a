/*
 * A mine that arms when any collider enters its trigger while its placeholder is active. It blinks
 * red and beeps for detonationDelay seconds, then explodes. On detonation it plays its explosion,
 * pushes nearby rigidbodies and damages nearby HealthControllers with linear falloff. If
 * disableOnDetonate is set, it also hides its placeholder and raises Detonated. Respawn shows the
 * placeholder again and rearms the green light.
 */
using UnityEngine;

public class ProximityMineObject : MonoBehaviour
{
	
	public bool disableOnDetonate = true;
	
	public bool activated = false;
	public float blastRadius = 0;
	public float blastPower = 0;
	public float blastDamage = 0;
	public float detonationDelay = 0;
	public ParticleSystem greenLight = null;
	public ParticleSystem redLight = null;
	public ParticleSystem explosion = null;
	public FMODAudioPlayOneShot explosionSound = null;
	public FMODAudioPlayOneShot beepingSound = null;
	public bool applyForceToBreakable = false;
	public bool applyForceToCars = false;
	public GameObject minePlaceholder = null;
	private bool removeOnDetonate = false;

	public delegate void CleanupEvent(GameObject o);
	public delegate void DetonateEvent(GameObject o);
	public event CleanupEvent ObjectRemoved;
	public event DetonateEvent Detonated;
	private float _init_emission_rate = 0f;
	private float _time_spent = 0;

	void Start ()
	{
		greenLight.Play();
		_init_emission_rate = redLight.emissionRate;
	}

	void Update()
	{
		if (activated)
		{
			if (redLight.particleCount > 0 && beepingSound != null && !beepingSound.isPlaying)
			{
				beepingSound.play();
			}

			_time_spent += Time.deltaTime;
			// The detonation test is strictly greater than, so with detonationDelay 0 the mine
			// explodes on its first Update after arming.
			if (_time_spent > detonationDelay )
			{
				activated = false;
				_time_spent = 0;
				Detonate();
			}
			else
			{
				// The red light ramps linearly up to 5 above its initial rate. For example, with a
				// delay of 2 seconds, after 1 second the rate is the initial rate plus 2.5.
				redLight.emissionRate = _init_emission_rate + 5f * _time_spent / detonationDelay;
			}
		}
	}
	
	void OnTriggerEnter(Collider collidedObject)
	{
		if (!activated && minePlaceholder.activeSelf) {
			
			ActivateMine();
		}
	}

	void ActivateMine()
	{
		activated = true;
		greenLight.Stop();
		redLight.Play();
	}

	void Detonate()
	{
		redLight.Stop();
		redLight.emissionRate = _init_emission_rate;

		if (explosion != null)
		{
			// Clearing and restarting lets a repeat detonation replay the explosion from the
			// start, even if it is still playing.
			explosion.Clear();
			explosion.enableEmission = true;
			if (!explosion.isPlaying)
			{
				explosion.Play();
			}
			else
			{
				explosion.Stop();
				explosion.Play();
			}
			if (explosionSound != null)
			{
				explosionSound.play();
			}
		}

		Collider[] collidersInRange = Physics.OverlapSphere(transform.position, blastRadius);
		foreach(Collider c in collidersInRange)
		{
			// For colliders on layers 19 and 11, the Rigidbody and HealthController are looked up
			// two levels up the transform hierarchy, not on the collider itself.
			if (c.gameObject.layer == 19 || c.gameObject.layer == 11)
			{
				if (applyForceToCars)
				{
					Rigidbody carRigidbody = c.transform.parent.parent.GetComponent<Rigidbody>();
					if (carRigidbody) {
						carRigidbody.AddExplosionForce(blastPower, transform.position, blastRadius);
					} 
				}
				if (blastDamage > 0)
				{
					HealthController healthController = c.transform.parent.parent.GetComponent<HealthController>();
					if(healthController){
						float distanceToShield = (transform.position - c.transform.position).magnitude;
						// Damage falls off linearly with distance from the mine to the collider's
						// transform. For example, blastDamage 100, blastRadius 10 and distance 4
						// give 60. Beyond the radius the value would go negative, so it is clamped
						// to 0.
						float distancePower = 1.0f - (distanceToShield/blastRadius);
						float damage = (blastDamage * distancePower) ;
						if (damage < 0) damage = 0;

		                healthController.onHitByBlast(damage);
					}
				}
			}
			else if (c.gameObject.layer == 10 && applyForceToBreakable)
			{
				Rigidbody rigidbody = c.GetComponent<Rigidbody>();
				if (rigidbody) {
					rigidbody.AddExplosionForce(blastPower, transform.position, blastRadius);
				}
			}
		}
		// With disableOnDetonate off, the placeholder stays active, so the mine can rearm, and no
		// Detonated event reaches a container.
		if (disableOnDetonate) {
			minePlaceholder.SetActive(false);
			if (Detonated != null)
			{
				Detonated(gameObject);
			}
		}
	}
		
	/// <summary>
	/// _time_spent needs no reset here, because Update already cleared it before detonating.
	/// </summary>
	public void Respawn() {
		minePlaceholder.SetActive(true);
		activated = false;
		greenLight.Play();
		redLight.Stop();
	}
}
