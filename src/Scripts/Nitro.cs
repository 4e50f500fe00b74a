/*
 * Player nitro with a rechargeable capacity. For the player object only, Start launches an endless
 * per-frame coroutine that refills capacity at nitroPerSecond while off and out of cooldown,
 * drains it while on, raises NitroFullEvent and reads the boost button. A start event aimed at
 * this component runs a boost whose length scales with stored capacity. IE_StartNitro then ends
 * it, raises NitroStopEvent, waits out the cooldown and calls reset. Other objects react to start
 * and stop events but neither recharge nor read input.
 */
using System;
using UnityEngine;
using System.Collections;

public class Nitro : MonoBehaviour
{
  public bool _ready = false;
  public bool _isOn = false;
  public bool _executed = false;
  
  public float _cooldownTime = 0;
  public float _nitroTime = 0;

  private float _capacity = 0;
  private float _lastCapacity = 0;

  public NitroProperties properties;

  public bool _isActive = true;

  public bool isActive{
    get{ return _isActive; }
    set{ _isActive = value; }
  }
	
  public float cooldown = 4f;

	
  public bool isReady{
    get{ return _ready; }
  }
  public bool isExecuted{
    get{ return _executed; }
  }
  public bool isOn{
    get{ return _isOn; }
  }

  public float maxSpeedBoost {
    get {
		return properties.maxSpeedBoost;
    }
  }
  public float motorMaxBoost {
    get {
		return properties.motorMaxBoost;
    }
  }
  public float gripBoost {
    get {
		return properties.gripBoost;
    }
  }
	
  public float capacity{
    // Rounds to a whole number, so 49.6 stored counts as 50 and meets a maxCapacity of 50.
    get{ return (int)Mathf.RoundToInt( _capacity ); }
    set{ _capacity = value; }
  }

  public int progressValue {
    get {
      return (int)( _nitroTime * 100 / properties.duration );
    }
  }

  public bool isFullCapacity {
    get { return capacity >= properties.maxCapacity; }
  }
  public bool isHalfFullCapacity {
    get { return capacity >= properties.maxCapacity * 0.5f;  }
  }


  void reset() {
    _ready = true;
    _executed = false;
    _isOn = false;
	
    _nitroTime = 0;
    _cooldownTime = 0;
  }

  void OnEnable() {
    Events.instance.AddListener< NitroStartEvent >( OnNitroStart );
    Events.instance.AddListener< NitroStopEvent >( OnNitroStop );
    Events.instance.AddListener< PlayerAddNitroEvent >( OnAddNitro );
  }
  void OnDisable() {
    Events.instance.RemoveListener< NitroStartEvent >( OnNitroStart );
    Events.instance.RemoveListener< NitroStopEvent >( OnNitroStop );
    Events.instance.RemoveListener< PlayerAddNitroEvent >( OnAddNitro );
  }
  void OnAddNitro( PlayerAddNitroEvent e ) {
    // Add-nitro events are broadcast, so only the player's own component accepts them; values are
    // clamped to 0..maxCapacity.
    if( !GameManager.IsPlayerGameObject( gameObject ) )
      return;
		
    addCapacity( e.value );
  }
  void addCapacity( float value ) {
    _capacity += value;
    _capacity = Mathf.Clamp( _capacity, 0, properties.maxCapacity );
  }
  void setCapacity( float value ) {
    _capacity = value;
    _capacity = Mathf.Clamp( _capacity, 0, properties.maxCapacity );
  }

  private bool _canSendNitroFullEvent = true;

  void OnNitroStart( NitroStartEvent e ) {
    if( e.sender != this )
      return;
    if( !isActive )
      return;

    if(!_executed) {

      if( GameManager.IsPlayerGameObject( gameObject ) ) {
        if( isFullCapacity ) {
          XpPowerups.Singleton.ShowMessage( XpPowerups.Singleton.nitroText );
        }
        CameraManager.Shake.doShake();
      }

      _ready = false;
      _executed = true;
      _isOn = true;

      _cooldownTime = cooldown;
      // Length scales with the stored share: 25 of 50 with a 4 s duration gives 2 s.
      _nitroTime = properties.duration * ( _capacity / properties.maxCapacity );
      _lastCapacity = _capacity;   
		
      StartCoroutine( IE_StartNitro() );
    }
    else {
      reset();
    }

  }

  void OnNitroStop( NitroStopEvent e ) {
    if( e.sender != this )
      return;
    _nitroTime = 0;
    _isOn = false;
  }

  private float _nitroPerSecond = 2;
  public float nitroPerSecond {
    get{ return _nitroPerSecond; }
    set{ _nitroPerSecond = value; }
  }

	void Start()
	{
		reset();
		if( !GameManager.IsPlayerGameObject( gameObject ) )
			return;

		StartCoroutine( IE_Update() );
	}

	IEnumerator IE_StartNitro()
	{
		// WaitForSeconds reads _nitroTime now, so the wait uses the full boost length even though
		// IE_Update counts the same field down meanwhile.
		yield return new WaitForSeconds(_nitroTime);
		_nitroTime = 0;
		_isOn = false;

		Events.instance.Raise(new NitroStopEvent(this));

		yield return new WaitForSeconds(_cooldownTime);
		reset();
	}

	IEnumerator IE_Update()
	{
		while(true)
		{
			if (_nitroTime > 0)
			{
				_nitroTime -= Time.deltaTime;
			}

			if (_cooldownTime > 0 && _nitroTime == 0)
			{
				_cooldownTime -= Time.deltaTime;
			}

			if (_nitroPerSecond > 0 && !_isOn && _cooldownTime <= 0)
			{
				addCapacity(_nitroPerSecond * Time.deltaTime);
			}
			else if (_isOn)
			{
				// Capacity follows the remaining boost time: at full capacity 50 and duration 4, 2
				// s left sets it to 25.
				setCapacity(_lastCapacity * (_nitroTime / properties.duration));
			}

			// The flag makes NitroFullEvent fire once per fill; it is re-armed only after capacity
			// drops below full.
			if (isFullCapacity && _canSendNitroFullEvent)
			{
				Events.instance.Raise(new NitroFullEvent(this));
				_canSendNitroFullEvent = false;
			}
			else if (!isFullCapacity && !_canSendNitroFullEvent)
			{
				_canSendNitroFullEvent = true;
			}
			
			inputController();

			yield return null;
		}
	}

  void inputController() {
    if( InputManager.gamepad.Button3Down || InputManager.desktop.SpaceDown ) {
      // Needs at least half capacity, 25 of 50, and no boost already run.
      if( GameManager.IsPlayerGameObject( gameObject ) && !isExecuted && isHalfFullCapacity ) {
        Events.instance.Raise( new NitroStartEvent( this ) );
      }
    }
  }
}

[Serializable]
public class NitroProperties {
	public float gripBoost;
	public float maxSpeedBoost = 0.5f;
  public float motorMaxBoost = 0.4f;


  public float duration = 4f;
  public int maxCapacity = 50;   
}
