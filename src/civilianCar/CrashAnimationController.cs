/*
 * Makes a civilian or escaping car spin out when the player's car hits it during a nitro attack.
 * Start subscribes onHitByOther to the sibling CrashHandler and saves the rigidbody constraints. A
 * qualifying hit picks a spin side, launches the body and disables ClampToGround and AIEscape.
 * FixedUpdate then spins the car about z until the spin budget runs out and hands it to
 * PhysicsRotation. Once the car is back near the ground, the constraints and components are
 * restored.
 */
using UnityEngine;

public class CrashAnimationController : MGBaseClass
{
	Vector3 direction;

	CrashHandler _crashHandler;
	float currentRotation;
	bool canAnimate;

	public float rotationSpeed = 200;
	public float upSpeed = 20;
	public float forwardSpeed = 10;


	public float slowMotionDamping = 0.5f;

	public int rotationCount = 1;

	/// <summary>
	/// This is +1 or -1, set by getRotationDirection before each launch, and it multiplies the z
	/// rotation added each step.
	/// </summary>
	int _rotationDirection = 1;

	/// <summary>
	/// These constraints are saved in Start and put back on landing, because launching sets them to
	/// None.
	/// </summary>
	RigidbodyConstraints constraints;

	// Use this for initialization
	void Start () {
		_crashHandler = transform.GetComponent<CrashHandler>();
		if (_crashHandler)
		{
			_crashHandler.OnHitByOther += new CrashHandler.OnHitByOtherDelegate(onHitByOther);
		}

		constraints = m_rigidbody.constraints;
	}

	void startAnimation(Vector3 _direction)
	{
		if (canAnimate)
		{
			return;
		}

		direction = _direction;
		m_rigidbody.velocity = velocityDirection;

		currentRotation = 360 * rotationCount;

		m_rigidbody.constraints = RigidbodyConstraints.None;
		m_rigidbody.freezeRotation  = true;
		canAnimate = true;


		// remove any clamp to ground component to effect the rotation animation
		ClampToGround value1 = transform.GetComponent<ClampToGround>();
		if (value1)
		{
			value1.enabled = false;
		}

		AIEscape value2 = transform.GetComponent<AIEscape>();
		if (value2)
		{
			value2.enabled = false;
		}




	}

	void startPhysicsAnimation(Vector3 _direction)
	{
		// A hit that arrives while an animation is running is ignored, so the first launch keeps
		// its direction and spin budget.
		if (canAnimate)
		{
			return;
		}
		
		direction = _direction;
		// Flattening the push leaves the launch height to upSpeed in velocityDirection alone.
		direction.y = 0;
		m_rigidbody.velocity = velocityDirection;
		
		currentRotation = 360 * rotationCount;
		
		
		m_rigidbody.constraints = RigidbodyConstraints.None;
		canAnimate = true;
		
		
		// remove any clamp to ground component to effect the rotation animation
		ClampToGround value1 = transform.GetComponent<ClampToGround>();
		if (value1)
		{
			value1.enabled = false;
		}
		
		AIEscape value2 = transform.GetComponent<AIEscape>();
		if (value2)
		{
			value2.enabled = false;
		}
	}




	void FixedUpdate ()
	{
		physicsAnimation();
	}

	Vector3 velocityDirection {
		get {
			// Direction is the player car's forward from onHitByOther. For example, forward
			// (0,0,1) with upSpeed 20 gives a velocity of (0,20,1).
			return Vector3.up * upSpeed + direction;
		}
	}



	void physicsAnimation()
	{
		if (! canAnimate)
		{
			return;
		}

		// The budget starts at 360 * rotationCount and drops by rotationSpeed * rotationCount per
		// second. The spin therefore lasts 360 / rotationSpeed seconds whatever the count; a speed
		// of 200 gives 1.8 s.
		currentRotation -= rotationSpeed * Time.fixedDeltaTime * rotationCount;
		if (currentRotation > 0)
		{
			transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y,  transform.eulerAngles.z + rotationSpeed * Time.fixedDeltaTime * rotationCount * _rotationDirection );
		}
		else
		{

			PhysicsRotation.rotate(m_rigidbody);

			// The car counts as landed below world y 0.01, and until then PhysicsRotation handles
			// it every step.
			if (transform.position.y < 0.01f)
			{
				m_rigidbody.constraints = constraints;

				canAnimate = false;

				ClampToGround value1 = transform.GetComponent<ClampToGround>();
				if (value1)
				{
					value1.enabled = true;
				}
				
				AIEscape value2 = transform.GetComponent<AIEscape>();
				if (value2)
				{
					value2.enabled = true;
				}
			}
		}
	}

	void noPhysicsAnimation()
	{
		if (! canAnimate)
		{
			return;
		}
		
		currentRotation -= rotationSpeed * Time.fixedDeltaTime * rotationCount;
		if (currentRotation > 0)
		{
			transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y,  transform.eulerAngles.z + rotationSpeed * Time.fixedDeltaTime * rotationCount * _rotationDirection );
		}
		else
		{  
			transform.eulerAngles = Vector3.Lerp(transform.eulerAngles,  new Vector3(0,  transform.eulerAngles.y, 0), Time.fixedDeltaTime * rotationSpeed * rotationCount);
			transform.position = Vector3.Lerp(transform.position,  new Vector3(transform.position.x, 0, transform.position.z), Time.fixedDeltaTime * rotationSpeed * 0.5f);

			if (transform.eulerAngles.z <1 && transform.eulerAngles.x < 1)
			{	
				if (transform.position.y < 0.1f)
				{
					m_rigidbody.constraints = constraints;
					
					canAnimate = false;
					
					ClampToGround value1 = transform.GetComponent<ClampToGround>();
					if (value1)
					{
						value1.enabled = true;
					}
					
					AIEscape value2 = transform.GetComponent<AIEscape>();
					if (value2)
					{
						value2.enabled = true;
					}
				}
			}
		}

	}

	void onHitByOther(float _damage, GameObject hitByGameObject)
	{

		bool isAIEscape = gameObject.GetComponent<AIEscape>() != null;
		bool isAICivilian = gameObject.GetComponent<AICivilian>() != null;

		// Only hits from the player's car count, and only for objects carrying AICivilian or
		// AIEscape.
		bool isPlayer = hitByGameObject == GameManager.Player.car.gameObject;
		if ((isAICivilian && isPlayer) || (isAIEscape && isPlayer))
		{
			// if the car, character launch the nitro attack
			if (GameManager.Player.car.nitro.isExecuted)
			{
				// fast skid
				
				_rotationDirection = getRotationDirection(hitByGameObject);

				startPhysicsAnimation(GameManager.Player.car.transform.forward);
				

			}
		}
	}

	int getRotationDirection(GameObject hitByGameObject)
	{
		Vector3 direction = (hitByGameObject.transform.position - transform.position).normalized;
		direction.y = 0;

		// Returns +1 when the hitter is on this car's right and -1 on its left. A dead-centre hit
		// gives a dot of 0, which Mathf.Sign maps to +1.
		return (int)Mathf.Sign(Vector3.Dot(direction, transform.right));

	}


}
