/*
 * Tracks one pointer, a mouse button on desktop or one claimed finger on handheld devices, and
 * turns it into per-frame down, up, move, hold and tap flags plus a flick measurement. update must
 * run once per frame: it clears the one-frame flags, reads input for the current device type, then
 * casts a ray from the pointer and stores every hit for the tag and layer queries. A static map
 * from finger id to Tap keeps each finger owned by one instance.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class Tap
{
	/// <summary>
	/// Shared by all instances; a finger is added when claimed and removed on end or cancel.
	/// </summary>
	private static Dictionary<int, Tap>    _taps_by_finger_id   = new Dictionary<int, Tap>();
	private int _fingerId = -1;
	private int _index;
	private Touch _touch;
	private TouchPhase _touchPhase;
	private Vector3 _startPosition = Vector3.zero;
	private Vector3 _deltaPosition = Vector3.zero;
	private Vector3 _previousPosition = Vector3.zero;
	private Vector3 _endPosition = Vector3.zero;
	private Vector3 _position = Vector3.zero;
	private bool _down;
	private bool _up;
	private bool _move;
	private bool _hold;
	private bool _press;
	private bool _tap;
	/// <summary>
	/// Seconds a press must last to become a hold; a tap must end within a quarter of it, 0.125 s.
	/// </summary>
	private float _holdTime = .5f;
	private float _currentHoldTime;
	private float _currentDownTime;
	private bool _ignoreHold;
	private Ray _ray;
	private RaycastHit[] _hits;
	private List<RaycastHit> _hitsWithTags = new List<RaycastHit>();
	public Flick flick = new Flick();



	public Vector3 deltaPosition
	{
		get
		{
			return _deltaPosition;
		}
	}
	
	public Ray ray
	{
		get 
		{
			return _ray;
		}
	}
	
	public RaycastHit[] hits
	{
		get
		{
			return _hits;
		}
	}
	/// <summary>
	/// hits stays null until update has run checkRay, so hit queries need a prior update.
	/// </summary>
	public bool hitTestWithTag( string _tag )
	{
		foreach (RaycastHit hit in hits)
		{
			if (hit.collider.tag == _tag)
			{
				return true;
			}
		}
		return false;
	}
	
	public bool hitTestWithLayer( string _layer )
	{
		foreach (RaycastHit hit in hits)
		{
			
			// LayerMask.NameToLayer returns -1 for an unknown name, which matches no object.
			if (hit.collider.gameObject.layer == LayerMask.NameToLayer(_layer))
			{
				return true;
			}
		}
		return false;
	}
	
	public bool hitTestWithTagAndLayer( string _tag, string _layer )
	{
		foreach (RaycastHit hit in hits)
		{
			if (hit.collider.tag == _tag && hit.collider.gameObject.layer == LayerMask.NameToLayer(_layer))
			{
				return true;
			}
		}
		return false;
	}
	
	
	public RaycastHit[] getHitsWithTag( string _tag )
	{
		// The buffer is reused, but ToArray returns a separate array on each call.
		_hitsWithTags.Clear();
		foreach (RaycastHit hit in hits)
		{
			if (hit.collider.tag == _tag)
			{
				_hitsWithTags.Add(hit);
			}
		}
		return _hitsWithTags.ToArray();
	}
	
	public RaycastHit[] getHitsWithTagAndLayer( string _tag, string _layer )
	{
		_hitsWithTags.Clear();
		foreach (RaycastHit hit in hits)
		{
			if (hit.collider.tag == _tag && hit.collider.gameObject.layer == LayerMask.NameToLayer(_layer))
			{
				_hitsWithTags.Add(hit);
			}
			
		}
		return _hitsWithTags.ToArray();
	}
	
	public Vector3 position
	{
		get
		{
			return _position;
		}
	}
	
	
	
	public Vector3 startPosition
	{
		get
		{
			return _startPosition;
		}
	}
	
	public Vector3 endPosition
	{
		get
		{
			return _endPosition;
		}
	}
	
	public bool press
	{
		get 
		{return _press;
		}
	}
	
	public bool down
	{
		get
		{
			return _down;
		}
	}
	
	public bool up
	{
		get
		{
			return _up;
		}
	}
	
	public bool move
	{
		get
		{
			return _move;
		}
	}
	
	public bool hold
	{
		get
		{
			return _hold;
		}
	}
	
	public bool tap
	{
		get
		{
			return _tap;
		}
	}
	
	public void init(int _index = 0)
	{
		this._index = _index;
	}
	
	public void update()
	{
        // Flick results last one frame, so they are cleared before new input is read.
        flick.reset();
		updateHandheld();
		updateDesktop();
		checkRay();
	}
	
	private void checkRay()
	{
		if (UICamera.mainCamera != null)
		{
			// Positions are screen coordinates, used with the NGUI camera when present, otherwise
			// the main camera.
			_ray = UICamera.mainCamera.ScreenPointToRay(_position);
		}
		else
		{
			
			_ray = Camera.main.ScreenPointToRay(_position);
			
		}
		_hits = Physics.RaycastAll(_ray, Mathf.Infinity);
	}
	
	private void updateDesktop()
	{
		if (SystemInfo.deviceType == DeviceType.Desktop)
		{
			resetVars();
			// _index picks the mouse button (0 to 2); higher values skip mouse input but still run
			// checkHold.
			if (_index < 3)
			{
				if (Input.GetMouseButtonDown(_index))
				{
					_position = Input.mousePosition;
					_startPosition = Input.mousePosition;
					_ignoreHold = false;
					_press = true;
					_down = true;
					_currentHoldTime = 0;
					_currentDownTime = 0;
                    
				}
				else if (Input.GetMouseButtonUp(_index))
				{
					_position = Input.mousePosition;
					_endPosition = Input.mousePosition;
					_press = false;
					_up = true;
					checkTap();
                    if (canFlick ())
                    {
						flick.directionAndLengthTracking(_startPosition, _endPosition);
                    }
					_currentHoldTime = 0;
				}
				// Movement counts only while pressed; moving before the hold threshold cancels
				// both hold and tap for this press.
				if ((_previousPosition != Input.mousePosition) && _press)
				{
					
					_position = Input.mousePosition;
					
					_move = true;
					resetHoldTime();
					checkIgnoreHold();
				}
				_deltaPosition = Input.mousePosition - _previousPosition;
				_previousPosition = Input.mousePosition;
			}
			checkHold();
		}
	}
	
	public float holdTime
	{
		get
		{
			return _currentHoldTime;
		}
	}
	
	public float downTime
	{
		get
		{
			return _currentDownTime;
		}
	}
	
	/// <summary>
	/// Once hold time has reached its clamped maximum, movement no longer restarts it, so a held
	/// pointer can be dragged.
	/// </summary>
	private void resetHoldTime()
	{
		if (_currentHoldTime != _holdTime)
		{
			_currentHoldTime = 0;
		}
	}
	
	private void updateHandheld()
	{
		if (SystemInfo.deviceType == DeviceType.Handheld)
		{
			resetVars();
			
			for (int i = 0; i < Input.touchCount; i++)
			{
				
				_touch = Input.GetTouch(i);
				_touchPhase = _touch.phase;
				
				// Only an idle instance claims a new finger, and only if no other Tap owns it,
				// which also keeps the dictionary Add from meeting a duplicate key.
				if (_fingerId == -1 && _touchPhase.Equals(TouchPhase.Began ) && !isFingerIdUsed( _touch.fingerId) )
				{
					
					_fingerId = _touch.fingerId;
					
					// register finger, we need to know if this instance is in control of interaction with the finger
					_taps_by_finger_id.Add( _fingerId, this );
				}
				
				if (_fingerId == _touch.fingerId)
				{
					if (_touchPhase.Equals(TouchPhase.Began ))
					{
						
						_position =(Vector3)_touch.position;
						_startPosition = (Vector3)_touch.position;
						_ignoreHold = false;
						_press = true;
						_down = true;
						_currentHoldTime = 0;
						_currentDownTime = 0;
					}
					else if (_touchPhase.Equals(TouchPhase.Ended))
					{
						_position = (Vector3)_touch.position;
						_endPosition = (Vector3)_touch.position;
						_press = false;
						_up = true;
						checkTap();
                        if (canFlick())
                        {
                            flick.directionAndLengthTracking(_startPosition, _endPosition);
                        }
						_currentHoldTime = 0;
						
						// finger removed, unregister finger
						_taps_by_finger_id.Remove( _fingerId );
						_fingerId = -1;
					}
					else if (_touchPhase.Equals(TouchPhase.Canceled))
					{
						_position = (Vector3)_touch.position;
						_endPosition = (Vector3)_touch.position;
						_press = false;
						_up = true;
						_currentHoldTime = 0;
						
						// touch canceled, unregister finger
						_taps_by_finger_id.Remove( _fingerId );
						_fingerId = -1;
					}
					if (_touchPhase.Equals(TouchPhase.Moved))
					{
						_position = (Vector3)_touch.position;
						_move = true;
						resetHoldTime();
						checkIgnoreHold();
					}
					_deltaPosition = (Vector3)_touch.deltaPosition;
				}
				
				
				
			}
			checkHold();
		}
	}
	
	private bool isFingerIdUsed( int _finger_id )
	{
		return _taps_by_finger_id.ContainsKey (_finger_id);
	}
	
	/// <summary>
	/// Hold time is clamped at _holdTime while down time keeps growing; hold is set again every
	/// pressed frame past the threshold because resetVars clears it.
	/// </summary>
	private void checkHold()
	{
		if (_press)
		{
			_currentHoldTime += Time.deltaTime;
			_currentHoldTime = Mathf.Clamp(_currentHoldTime, 0, _holdTime);
			_currentDownTime += Time.deltaTime;
			if (_currentHoldTime >= _holdTime && !_ignoreHold)
			{
				_hold = true;
			}
		}
	}
	
	private void checkIgnoreHold()
	{
		if (_currentHoldTime < _holdTime)
		{
			_ignoreHold = true;
		}
	}
	
	private bool canFlick()
	{
		if (_currentHoldTime < _holdTime)
		{
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Example: released after 0.1 s, 0.1 &lt; 0.125 sets tap; after 0.3 s there is neither tap nor
	/// hold, but canFlick still allows a flick.
	/// </summary>
	private void checkTap()
	{
		if (_currentHoldTime < (_holdTime * .25f) && !_ignoreHold)
		{
			_tap = true;
		}
	}
	
	
	private void resetVars()
	{
		_down = false;
		_up = false;
		_move = false;
		_hold = false;
		_tap = false;
	}
}
