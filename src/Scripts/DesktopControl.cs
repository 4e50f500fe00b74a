/*
 * Drives a VehicleController from the desktop axes. Each Update call rewrites the gear, motor,
 * brake and handbrake inputs and sets the rigidbody's yaw angular velocity directly. A single
 * shared instance is created on first access. ignoreInput is applied last and overrides everything
 * into a stopped state with no rotation.
 */
using UnityEngine;
using EVP;

public class DesktopControl
{
	private static DesktopControl instanceInternal;

	public static DesktopControl instance
	{
		get
		{
			if(instanceInternal == null)
			{
				instanceInternal = new DesktopControl();
			}
			return instanceInternal;
		}
	}

	public bool ignoreInput = false;
	private float desktopAngleVelocity;
	private float smoothHorizontal;
	private float timePercentage =0;
	private float rotationAmplifier = 6;

	public void Update(VehicleController _vehicleController)
	{
		_vehicleController.gearInput = 1f;
		_vehicleController.brakeInput = 0f;
		float addForce = 0;

		//---------------------------------------------------------------------------------
		// BACKWARD / FORWARD
		if (InputManager.desktop.Vertical > 0.1f || (Mathf.Abs(InputManager.desktop.Horizontal) > 0.1f && InputManager.desktop.Vertical >= 0))
		{
			// Steering while not pulling back also counts as driving forward, so turning from a
			// standstill moves the car.
			addForce = 1;
		}
		else
		{
			addForce = 0;
			// Pulling back selects reverse gear with motor on and half brake.
			if (InputManager.desktop.Vertical < -0.1f)
			{
				_vehicleController.gearInput = -1f;
				addForce = 1;
				_vehicleController.brakeInput = 0.5f;
			}
		}

		//---------------------------------------------------------------------------------
		// LEFT / RIGHT
		if (Mathf.Abs(InputManager.desktop.Horizontal) > 0.1f)
		{
			// Steering strength ramps in over real time at 0.5 per second and reaches full after
			// two seconds held. Releasing resets the ramp and eases smoothHorizontal back towards
			// 0; the lerp after this block then has t = 0 and changes nothing.
			timePercentage += GameManager.Pause.realDeltaTime * 0.5f;
			timePercentage = Mathf.Clamp(timePercentage, 0, 1);
		}
		else
		{
			timePercentage = 0;
			smoothHorizontal = Mathf.Lerp(smoothHorizontal, 0, GameManager.Pause.realDeltaTime * 10);
		}

		smoothHorizontal = Mathf.Lerp(smoothHorizontal, InputManager.desktop.Horizontal, timePercentage);

		// Multiplying by gearInput mirrors the turn while reversing. For example, a full axis of 1
		// in gear 1 gives 0.6 times 6, that is 3.6 times steerAmplifierJoystick.
		desktopAngleVelocity = smoothHorizontal * 0.6f * _vehicleController.gearInput;

		if (addForce == 0)
		{
			desktopAngleVelocity = 0;
		}

		_vehicleController.motorInput = addForce;
		// With no drive the handbrake is fully on, and the rotation was already zeroed above.
		_vehicleController.handbrakeInput = (1 - addForce);
		_vehicleController.m_rigidbody.angularVelocity = new Vector3(0, desktopAngleVelocity * rotationAmplifier * _vehicleController.steerAmplifierJoystick, 0);

		if (ignoreInput)
		{
			_vehicleController.gearInput = 0f;
			_vehicleController.motorInput = 0f;
			_vehicleController.handbrakeInput = 1f;
			_vehicleController.brakeInput = 0f;
			_vehicleController.m_rigidbody.angularVelocity = Vector3.zero;
		}
	}

	private float calcAngle(Vector3 _from, Vector3 _to)
	{
		var _direction = _to - _from;
		var _degrees = Mathf.Rad2Deg * Mathf.Atan2(_direction.x, _direction.y);
		return -_degrees;
	}
}
