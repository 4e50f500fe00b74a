/*
 * Tracks a car's health between a floor and a maximum, applies armour-scaled damage from
 * collisions, blasts and DealDamageEvent broadcasts, and raises CarDestroyedEvent when health runs
 * out. Listeners are added in OnEnable and removed in OnDisable. LateUpdate handles regeneration,
 * a drain while nitro runs with the car nearly stopped, and pushes the lost fraction to a timer
 * bar and the player's health value.
 */
using UnityEngine;

public class HealthController : MGBaseClass
{
	public float health = 100;
	public float healthUpSpeed = 5;
	public float minHealthInPercent = 0f;
	public bool healthUp = false;
	[HideInInspector]
	public float defaultArmor;
	public float armorPercent = 0;

	/// <summary>
	/// Clamped on every read and write to [health * minHealthInPercent, health]; minHealthInPercent
	/// is a fraction, so 0.3 keeps at least 30 of 100.
	/// </summary>
	public float currentHealth
	{
		get
		{
			_currentHealth = Mathf.Clamp(_currentHealth, (health * minHealthInPercent / 1), health);
			return _currentHealth;
		}
		set
		{
			if(value > health)
			{
				value = health;
			}
			// damageTaken grows by the drop before clamping: 50 set to 40 adds 10, even if the
			// floor then raises the value.
			if(_currentHealth > value)
			{
				damageTaken += _currentHealth - value;
			}

			_currentHealth = value;
			_currentHealth = Mathf.Clamp(_currentHealth, (health * minHealthInPercent / 1), health);
		}
	}

	public float damageTaken = 0;

	float _currentHealth = 100;
	public float currentHealthInPercent
	{
		get
		{
			return currentHealth / health;
		}
	}

	CrashHandler _crashHandler;
	TimerBarController _timerBarController;
	EVP.VehicleController _VehicleController;
	Nitro _nitro;

	void Awake()
	{
		_crashHandler = GetComponent<CrashHandler>();
		_VehicleController = GetComponent<EVP.VehicleController>();
		_nitro = GetComponent<Nitro>();
	}

	void Start()
	{
		reset();
		// Armour stays within 0 to 100 percent; the clamped value is kept as defaultArmor.
		armorPercent = Mathf.Clamp(armorPercent, 0f, 100f);
		defaultArmor = armorPercent;
		_timerBarController = ((Component)transform).GetComponent<TimerBarController>();

		if(_timerBarController)
		{
			_timerBarController.setValue(0f);
		}
	}

	void OnEnable()
	{
		Events.instance.AddListener<DealDamageEvent>(OnDealDamageEvent);
		Events.instance.AddListener<SetPlayerMinHealthEvent>(OnSetPlayerMinHealth);
		
		if(_crashHandler)
		{
			_crashHandler.OnHitByOther += onHitByOther;
		}
	}

	void OnDisable()
	{
		Events.instance.RemoveListener<DealDamageEvent>(OnDealDamageEvent);
		Events.instance.RemoveListener<SetPlayerMinHealthEvent>(OnSetPlayerMinHealth);
		
		if(_crashHandler)
		{
			_crashHandler.OnHitByOther -= onHitByOther;
		}
	}

	void OnSetPlayerMinHealth(SetPlayerMinHealthEvent e)
	{
		if(GameManager.Player.car.gameObject && gameObject)
		{
		minHealthInPercent = e.minHealthInPercent;
		}
	}

	void LateUpdate()
	{
		if(healthUp)
		{
			// Regenerates healthUpSpeed points per second, capped at health.
			currentHealth = Mathf.Clamp(currentHealth + Time.deltaTime * healthUpSpeed, 0f, health);
		}

		// With nitro on, no throttle and speed under 2, health drains by (100 - armor) per second;
		// destruction is raised only when it lands exactly on zero.
		if(_VehicleController.motorInput == 0f && _nitro != null && _nitro.isOn)
		{
			if(m_rigidbody.velocity.magnitude < 2f)
			{
				currentHealth -= 1f * (100f - armorPercent) * Time.deltaTime;
				if(currentHealth == 0f)
				{
					Events.instance.Raise(new CarDestroyedEvent(gameObject, null));
				}
			}
		}

		if(_timerBarController)
		{
			// Fraction lost: health 100 and current 75 give 0.25, and the player's health becomes
			// 75.
			float v = (health - currentHealth) / health;
			_timerBarController.setValue(v);
			if(GameManager.Player != null && GameManager.Player.car != null && gameObject == GameManager.Player.car.gameObject)
			{
				GameManager.Player.health = 100 - (int)(v * 100f);
			}
		}
	}

	void onHitByOther(float _damage, GameObject hitByGameObject)
	{
		AIEscape _AIEscape = transform.GetComponent<AIEscape>();
		// An active escaper ignores hits from anything but the player car.
		if(_AIEscape != null && _AIEscape.enabled && hitByGameObject !=  GameManager.Player.car.gameObject)
		{
			return;
		}

		dealDamage(_damage);

		// In hyper mode any chase or civilian car that is hit is destroyed outright.
		if(DestructionBar.Singleton != null && DestructionBar.Singleton.isHyper)
		{
			if(transform.GetComponent<AIChase>() != null || transform.GetComponent<AICivilian>() != null)
			{
				currentHealth = 0;
			}
		}

		if(currentHealth == 0)
		{
			Events.instance.Raise(new CarDestroyedEvent(gameObject, hitByGameObject));
		}
	}

	public void onHitByBlast(float _damage)
	{
		dealDamage(_damage);

		if(currentHealth <= 0)
		{
			Events.instance.Raise(new CarDestroyedEvent(gameObject, null));
		}
	}

	void dealDamage(float _damage)
	{
		// Armour scales damage: 20 damage with 25 armour removes 15.
		currentHealth -=  _damage * (100f - armorPercent) * 0.01f;
	}
	
	void dealDamageInPercent(float persentDamage)
	{
		// Removes a share of current, not maximum, health: 10 percent of 80 leaves 72, so only 100
		// percent reaches zero here.
		currentHealth -= currentHealth * persentDamage / 100f;
		if(currentHealth == 0)
		{
			Events.instance.Raise(new CarDestroyedEvent(gameObject, null));
		}
	}

	void OnDealDamageEvent(DealDamageEvent e)
	{
		// Each type damages only matching cars: chasers, escapers, the player car, or the listed
		// targets.
		switch(e.type)
		{
			case DealDamageEvent.Type.Chaser:
				if(GetComponent<AIChase>() != null) {
					if(e.damageInPercents)
					{
						dealDamageInPercent(e.damage);
					}
					else
					{
						dealDamage(e.damage);
					}
				}

				break;
			case DealDamageEvent.Type.Escaper:
				if(GetComponent<AIEscape>() != null) {
					if(e.damageInPercents)
					{
						dealDamageInPercent(e.damage);
					}
					else
					{
						dealDamage(e.damage);
					}
				}

				break;
			case DealDamageEvent.Type.Player:
				if(gameObject == GameManager.Player.car.gameObject) {
					if(e.damageInPercents)
					{
						dealDamageInPercent(e.damage);
					}
					else
					{
						dealDamage(e.damage);
					}
				}
				break;

			case DealDamageEvent.Type.Target:
				if(e.targets.Contains(this))
				{
					if(e.damageInPercents)
					{
						dealDamageInPercent(e.damage);
					}
					else
					{
						dealDamage(e.damage);
					}
				}
				break;
		}
	}

	public void reset()
	{
		_currentHealth = this.health;
	}
}
