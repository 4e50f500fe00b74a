/*
 * Pulses the red constant of a CC_ChannelMixer on this object while the player's health is low.
 * Each frame it reads GameManager.Player.health. Between 1 and 40, exclusive, it ramps constantR
 * toward maxConstantValue and back, flipping direction each time a phase ends; outside that band
 * it holds constantR at 0.
 */
using UnityEngine;

public class CameraEffectTrigger : MonoBehaviour {

	public float minConstantValue;

	private CC_ChannelMixer _effect;
	/// <summary>
	/// Exclusive bounds of the health band that pulses; the ratio hp/maxHp also sets the pulse
	/// speed.
	/// </summary>
	private float minHp = 1;
	private float maxHp = 40;

	public float hp;
	public float upMinPulseSpeed = 0.5f;
	public float upMaxPulseSpeed = 0.1f;
	public float downMinPulseSpeed = 0.8f;
	public float downMaxPulseSpeed = 0.2f;
	public float timeSpent;
	public bool pulsing;
	public float currentPulseSpeed;
	public float currentInvertedPulseSpeed;
	public float _value;
	public float maxConstantValue = 45;
	public bool inversed;


	
	// Use this for initialization
	void Start () 
	{
		_effect = gameObject.GetComponent<CC_ChannelMixer>();
		
		if(_effect)
			_effect.constantR = 0;
	}
	
	// Update is called once per frame
	void Update ()
	{
		hp = GameManager.Player.health;

		if (hp < maxHp && hp > minHp)
		{
			pulsing = true;
		}
		else
		{
			pulsing = false;
		}

		if (pulsing)
		{
			timeSpent += Time.deltaTime;

			// Lower health means shorter phases. At hp 20 the factor is 1 - 20/40 = 0.5, which
			// gives 0.3 s from the default up speeds and 0.5 s from the inverted speeds.
			currentPulseSpeed = Mathf.Lerp(upMinPulseSpeed, upMaxPulseSpeed,(1 - hp / maxHp));

			currentInvertedPulseSpeed = Mathf.Lerp(downMinPulseSpeed, downMaxPulseSpeed, (1 - hp / maxHp));

			if (timeSpent < currentPulseSpeed)
			{
				if (!inversed)
				{
					_effect.constantR = Mathf.Lerp(minConstantValue, maxConstantValue, timeSpent / currentPulseSpeed);
				}
				else
				{
					_effect.constantR = Mathf.Lerp(maxConstantValue, minConstantValue, timeSpent / currentInvertedPulseSpeed);
				}
			}
			else
			{
				// Each phase lasts currentPulseSpeed seconds; then the timer restarts and the ramp
				// direction flips.
				timeSpent = 0;
				inversed = !inversed;
			}
		}
		else
		{
			_effect.constantR = 0;
		}
	}
}
