/*
 * Tilts the car body model each physics step for a visual suspension effect, driven by the
 * direction of the rigidbody's velocity in car space. Sideways motion rolls and yaws the body for
 * suspensionTime seconds, then eases it back, and forward or backward motion pitches it. Below 1
 * unit per second, LerpBack returns it to a slight pitch and zero local offset. The script
 * switches itself off while its renderer is off-screen.
 */
using UnityEngine;
using System;

using EVP;

public class CarSuspension : MGBaseClass
{

	public Transform carBodyModel;

	private Transform carTransform;

	/// <summary>
	/// Seconds spent leaning on the current side; reset when dir flips or the car yaws fast.
	/// </summary>
	private float currentSuspensionTime;

	public float maxZAxis = 15f;

	public float maxYAxis = 2f;

	/// <summary>
	/// Side of the last lean, 1 or -1, and 0 before any lean.
	/// </summary>
	private float dir;

	public float suspensionTime = 0.5f;
	public float dampingUp = 5f;
	public float dampingDown = 5f;

	float xAxisAmplifier = -7f;

	/// <summary>
	/// Twice the absolute yaw rate in radians per second; a value above 5 restarts the lean.
	/// </summary>
	private float deltaAngle {
		get {
			return Mathf.Abs (m_rigidbody.angularVelocity.y * 2);
		}
	}

	/// <summary>
	/// The range of plus or minus angleMapper in the local sideways direction is mapped onto -1 to
	/// 1 before leaning.
	/// </summary>
	[Range(0.1f,1f)]
	public float angleMapper = 0.5f;

	float activeSuspensionByVelocity = 1f;

	/// <summary>
	/// Pitch limits in degrees; 2 is also the rest pitch that LerpBack targets.
	/// </summary>
	float bodyAngleXoffsetMin = 2f;
	float bodyAngleXoffsetMax = -7f;

	void Start ()
	{
		carTransform = transform;
	}

	Vector3 getVelocityDirection ()
	{
		return carTransform.InverseTransformDirection (m_rigidbody.velocity.normalized);
	}

	void LerpBack ()
	{
			// Eases rotation toward 2 degrees of pitch and position toward zero, at a rate scaled
			// by dampingDown each step.
			carBodyModel.localRotation = Quaternion.Lerp (carBodyModel.localRotation, Quaternion.Euler (new Vector3 (bodyAngleXoffsetMin, 0f, 0f)), dampingDown * Time.fixedDeltaTime);
			carBodyModel.localPosition = Vector3.Lerp (carBodyModel.localPosition, new Vector3(0f,0f,0f), dampingDown * Time.fixedDeltaTime);
	}

	void FixedUpdate ()
	{
		Vector3 vel = m_rigidbody.velocity;

		// Below 1 unit per second the body only eases back.
		if (vel.magnitude > activeSuspensionByVelocity) {
			Vector3 _localVelocityDir = getVelocityDirection ();

			_localVelocityDir.x = Calculator.Map (_localVelocityDir.x, -angleMapper, angleMapper, -1f, 1f);

			Vector3 rotation = Vector3.zero;
			rotation.z = 0.045f;

			// Thresholds of plus and minus 0.15 leave a dead zone where the body eases back
			// instead of leaning.
			if (_localVelocityDir.x > 0.15f) {

				// Changing side restarts the lean timer.
				if (dir != 1) {
					currentSuspensionTime = 0f;
					dir = 1;
				}
					
				// Lean grows with the mapped sideways amount and is opposite its sign: a mapped x
				// of 0.5 with maxZAxis 15 and maxYAxis 2 targets a roll of -7.5 and a yaw of -1
				// degrees.
				if (currentSuspensionTime < suspensionTime) {
					currentSuspensionTime += Time.fixedDeltaTime;
					carBodyModel.localRotation = Quaternion.Lerp (carBodyModel.localRotation, Quaternion.Euler (carBodyModel.localEulerAngles.x, -(Mathf.Abs (_localVelocityDir.x) * maxYAxis), -(maxZAxis * Mathf.Abs (_localVelocityDir.x))), dampingUp * Time.fixedDeltaTime);
				} else if (currentSuspensionTime > suspensionTime) {
					LerpBack ();
					if (deltaAngle > 5f) {
						currentSuspensionTime = 0f;
					}
				}
			} else if (_localVelocityDir.x < -0.15f) {
				if (dir != -1) {
					currentSuspensionTime = 0f;
					dir = -1;
				}
				if (currentSuspensionTime < suspensionTime) {
					currentSuspensionTime += Time.fixedDeltaTime;
					carBodyModel.localRotation = Quaternion.Lerp (carBodyModel.localRotation, Quaternion.Euler (carBodyModel.localEulerAngles.x, Mathf.Abs (_localVelocityDir.x) * maxYAxis, Mathf.Abs (_localVelocityDir.x) * maxZAxis), dampingUp * Time.fixedDeltaTime);
				} else if (currentSuspensionTime > suspensionTime) {
					LerpBack ();
					if (deltaAngle > 5f) {
						currentSuspensionTime = 0f;
					}
				}
			} else {
				LerpBack ();
			} 

			//Z Axe
			float xOffset = Mathf.Clamp (_localVelocityDir.z * xAxisAmplifier, bodyAngleXoffsetMax, bodyAngleXoffsetMin);

			// Pitch blends separately at rate 8 and keeps the yaw and roll set above.
			carBodyModel.localRotation = Quaternion.Lerp (carBodyModel.localRotation, Quaternion.Euler (xOffset, carBodyModel.localEulerAngles.y, carBodyModel.localEulerAngles.z), 8f * Time.fixedDeltaTime);
		} else {
			LerpBack ();
		}
	}

	/// <summary>
	/// Physics tilting pauses while off-screen; OnBecameVisible resumes it.
	/// </summary>
	void OnBecameInvisible ()
	{
		this.enabled = false;
	}

	void OnBecameVisible ()
	{
		this.enabled = true;
	}
}
