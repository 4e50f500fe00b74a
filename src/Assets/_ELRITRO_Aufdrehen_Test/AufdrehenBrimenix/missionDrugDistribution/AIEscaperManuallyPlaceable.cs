/*
 * Holds a hand-placed escaping AI car idle until something releases it: an
 * AIEscaperManuallyPlaceableEvent whose list contains it, or the player's car coming within
 * startFollowPlayerRange. Awake puts the sibling AIEscape into manual mode with the inspector
 * start point. It also moves child colliders off the Player layer, clears their tags and disables
 * AIEscape. Start then zeroes the car's motor input and velocity. Once the car is released into
 * opponent mode, this component disables itself, and that also unsubscribes it from the event.
 */
using UnityEngine;

public class AIEscaperManuallyPlaceable : MonoBehaviour {
	
	public GameObject pulsePrefab;
	public WayPoints startPoint;
	private EVP.VehicleController _vehicleController;
	private AIEscape _aiEscape;
    public float startFollowPlayerRange = 10;

	/// <summary>
	/// Fetches the sibling AIEscape on first use and caches it, so Awake and the event handler can
	/// reach it without depending on Start.
	/// </summary>
	public AIEscape aiEscape
	{
		get
		{
			if (_aiEscape == null) {
				_aiEscape = GetComponent<AIEscape>();
			}
			return _aiEscape;
		}
	}

	void Awake () {
				
		if (pulsePrefab != null) {
			var pulse = Instantiate(pulsePrefab) as GameObject;
			pulse.transform.parent = transform.transform;
			pulse.transform.localPosition = Vector3.zero;
		}

		aiEscape.mode = AIEscape.Mode.Manually;
		aiEscape.startPoint = startPoint;

		_vehicleController = transform.GetComponent<EVP.VehicleController>();

		// layer
		// tag
		Collider[] colliders = gameObject.GetComponentsInChildren<Collider>();
		
		// Colliders on layers other than Player keep their layer, but every child collider's tag
		// is cleared.
		foreach(Collider collider in colliders)
		{
			if (collider.gameObject.layer == LayerMask.NameToLayer ("Player")) {
				collider.gameObject.layer = LayerMask.NameToLayer ("Default");
			}

			collider.gameObject.tag = "Untagged";
		}
		
		aiEscape.enabled = false;
        
        
     

	}

    void OnEnable()
    {
        Events.instance.AddListener<AIEscaperManuallyPlaceableEvent>(OnAIEscaperManuallyPlaceable);
    }

    void OnDisable()
    {
        Events.instance.RemoveListener<AIEscaperManuallyPlaceableEvent>(OnAIEscaperManuallyPlaceable);
    }

	void OnAIEscaperManuallyPlaceable(AIEscaperManuallyPlaceableEvent e)
	{
		if (e.list.Contains(this)) {

            if (e.enable)
            {
                aiEscape.enabled = true;

                // Without attackOnStart the car is only re-enabled and keeps its current AIEscape
                // mode.
                if (e.attackOnStart)
                {
                    aiEscape.canFollowPlayer = true;
					aiEscape.mode = AIEscape.Mode.Opponent;
                }

                // Disabling runs OnDisable, which removes the listener, and it also stops the
                // proximity check in Update, so the car is not released a second time.
                this.enabled = false;
            }
            else
            {
				// A disable event halts the car where it stands and switches its AI off, but this
				// component stays enabled and keeps listening.
				_vehicleController.motorInput = 0;
				_vehicleController.m_rigidbody.velocity = Vector3.zero;
				aiEscape.enabled = false;
            }
		}
	}

	void Start()
	{
		_vehicleController.motorInput = 0;
		_vehicleController.m_rigidbody.velocity = Vector3.zero;
	}
	
	void Update () {
		if (GameManager.Player.car == null) {
			return;
		}

		// Example: with the default range of 10, a player car 9.5 units away releases the escaper
		// and a car 10 units away does not.
		if (Vector3.Distance (transform.position, GameManager.Player.car.transform.position) < startFollowPlayerRange) {
			aiEscape.canFollowPlayer = true;
			aiEscape.mode = AIEscape.Mode.Opponent;
			this.enabled = false;
		}
	}

	public void activate () {
		// Registers this car as RivalFlow's rival in the Chasing state and turns off its chase
		// trigger, so it does not count toward a deal's chase.
		RivalFlow.Singleton.rival = GetComponent<AIEscape>();			
		RivalFlow.Singleton.state = RivalFlow.State.Chasing;
		aiEscape.enabled = true;
		aiEscape.GetComponent<MissionCarChaseTrigger>().enabled = false;
	}
}
