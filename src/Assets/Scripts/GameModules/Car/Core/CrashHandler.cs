using System;
using UnityEngine;

// Sits on every car. Turns a collision into the damage the other car deals to this one (the hitter's
// minDamage..maxDamage over its ToMinImpactForce..ToMaxImpactForce) and tells the car's scripts through
// its events: health, AI, audio (impact type), flash and the race recorder.
public class CrashHandler : MonoBehaviour
{
	public delegate void OnHitByOtherDelegate(float damage, GameObject hitBy);

	public event OnHitByOtherDelegate OnHitByOther;
	public event Action<GameObject> OnHitByOtherCollision;
	// 0 wall, 1 no damage, 2 damage, 3 high damage
	public event Action<int> OnImpactTrigger;
	public event Action<float, GameObject> OnPlayerHitOther;

	public float minDamage = 0f;
	public float maxDamage = 10f;
	public float ToMinImpactForce = 1f;
	public float ToMaxImpactForce = 10f;
	[Range(0, 1)]
	public float highDamageImpact = 0.75f;

	public bool FXEnabled = true;
	// false: car-to-car hits deal no damage (they still push, sound and count as a collision)
	public bool applayImpact = true;

	public ParticleSystem sparkParticle;
	public ParticleSystem bigSparkParticle;

	private Vector3 _lastContactPoint;

	// damage this car deals with a hit of the given impact (relative speed)
	public float getDamage(float _impact)
	{
		return Mathf.Lerp(minDamage, maxDamage, Mathf.InverseLerp(ToMinImpactForce, ToMaxImpactForce, _impact));
	}

	private void OnCollisionEnter(Collision collision)
	{
		float impact = collision.relativeVelocity.magnitude;
		_lastContactPoint = collision.contacts.Length > 0 ? collision.contacts[0].point : transform.position;

		CrashHandler other = collision.gameObject.GetComponent<CrashHandler>();
		int impactType = 0;

		if (other != null)
		{
			float received = applayImpact ? other.getDamage(impact) : 0f;
			float dealt = applayImpact ? getDamage(impact) : 0f;

			if (OnHitByOtherCollision != null) OnHitByOtherCollision(other.gameObject);
			if (applayImpact)
			{
				if (OnHitByOther != null) OnHitByOther(received, other.gameObject);
				if (dealt > 0f && OnPlayerHitOther != null) OnPlayerHitOther(dealt, other.gameObject);
			}

			if (received <= 0f) impactType = 1;
			else if (Mathf.InverseLerp(other.ToMinImpactForce, other.ToMaxImpactForce, impact) >= highDamageImpact) impactType = 3;
			else impactType = 2;
		}

		if (OnImpactTrigger != null) OnImpactTrigger(impactType);

		if (impact >= ToMinImpactForce) play(sparkParticle);
	}

	public void playBigSparkParticle()
	{
		play(bigSparkParticle);
	}

	private void play(ParticleSystem _particle)
	{
		if (!FXEnabled || _particle == null) return;
		_particle.transform.position = _lastContactPoint == Vector3.zero ? transform.position : _lastContactPoint;
		_particle.Play();
	}
}
