// Stand-in for Edy's Vehicle Physics (EVP), in the game's modified form (motorInput, gearInput, the steer
// amplifiers, a public m_rigidbody), beside the three EVP files src holds (GroundMaterial,
// GroundMaterialManager, MarkPoint). Nothing is simulated: the controller keeps the inputs and the settings
// it is given and returns them when read; wheelData holds what the scene or a test puts there.
using UnityEngine;

namespace EVP
{
	public class VehicleController : MonoBehaviour
	{
		[Header("Inputs")]
		public float steerInput;
		public float throttleInput;
		public float motorInput;
		public float brakeInput;
		public float handbrakeInput;
		public float gearInput;

		[Header("Settings")]
		public Transform centerOfMass;
		public float maxSpeed;
		public float motorMax;
		public float frontSidewaysGrip;
		public float rearSidewaysGrip;
		public float sidewaysDriftFriction;
		public bool reverseRequiresStop;
		public float steerAmplifierJoystick = 1f;
		public float steerAmplifierTouch = 1f;
		public bool processContacts;
		public bool computeExtendedTireData;

		[HideInInspector] public Rigidbody m_rigidbody;
		[HideInInspector] public WheelData[] wheelData = new WheelData[0];

		void OnEnable()
		{
			m_rigidbody = GetComponent<Rigidbody>();
			if (m_rigidbody == null)
				m_rigidbody = gameObject.AddComponent<Rigidbody>();
		}

		/// <summary>Sets the top speed the vehicle starts from.</summary>
		public void setInitialMaxSpeed(float speed)
		{
			maxSpeed = speed;
		}
	}

	[System.Serializable]
	public class Wheel
	{
		public bool drive;
	}

	/// <summary>What the controller knows of one wheel at a time.</summary>
	public class WheelData
	{
		public Wheel wheel;
		public float angularVelocity;
		public float combinedTireSlip;
		public GroundMaterial groundMaterial;
	}

	/// <summary>Per-wheel state kept by the vehicle's audio.</summary>
	public class WheelAudioData
	{
	}

	public class VehicleAudio : MonoBehaviour
	{
	}

	public class VehicleTireEffects : MonoBehaviour
	{
	}

	public class TireMarksRenderer : MonoBehaviour
	{
	}

	public class TireParticleEmitter : MonoBehaviour
	{
	}
}
