/*
 * Marks a world position for the player to reach. At Start it spawns a tracking arrow from a
 * prefab, configures the arrow from this component's fields, then hides its own collider and
 * children. A TargetPointEvent addressed to this instance re-enables or hides them and resets the
 * reached flag. When a Player-tagged collider enters, TargetPointReachedEvent is raised once per
 * enable. A CarDestroyedEvent for the linked object hides everything.
 */
using UnityEngine;

public class TargetPoint : MonoBehaviour {
	public Camera _UICamera;

	public TrackingTarget.TrackingBehavior arrowBehaviour;
	public TrackingTarget.HideType hideArrow = TrackingTarget.HideType.OnScreen;
	public float arrowOnTime = 1;
	public float arrowOffTime = 2;
	public bool arrowResize = true;
	/// <summary>
	/// Forwards to the spawned arrow, so it works only after Start has assigned _trackingTarget.
	/// </summary>
	public bool showArrow {
		get { return _trackingTarget.isActive; }
		set { _trackingTarget.isActive = value; }
	}

	public GameObject trackingTargetPrefab;
	public GameObject trackingTargetParent = null;

	public Color trackingTargetColor;

	private TrackingTarget _trackingTarget;

	public TrackingTarget trackingTarget { get { return _trackingTarget; } }

	public bool hideByOnTrigger;

	public GameObject HideIfThisCarIsDestroyd;
	/// <summary>
	/// Cleared by every TargetPointEvent aimed at this point, which allows a new reached event
	/// after each re-enable.
	/// </summary>
	bool isTriggerd;


	void Start () {
		// The arrow is created at the UI camera's pose, then parented under trackingTargetParent,
		// or under the UI camera when that is null.
		GameObject arrowGo = (GameObject)GameObject.Instantiate(trackingTargetPrefab, _UICamera.GetComponent<Camera>().transform.position, _UICamera.GetComponent<Camera>().transform.rotation);
		_trackingTarget = arrowGo.GetComponent<TrackingTarget>();

		_trackingTarget.transform.parent = trackingTargetParent != null ? trackingTargetParent.transform : _UICamera.transform;
		_trackingTarget.transform.localScale = Vector3.one;

		_trackingTarget.setCollor(trackingTargetColor);

		_trackingTarget.behaviour = arrowBehaviour;
		_trackingTarget.onTime = arrowOnTime;
		_trackingTarget.offTime = arrowOffTime;
		_trackingTarget.resize = arrowResize;
		_trackingTarget.hideWhen = hideArrow;

		// The arrow tracks this transform as seen through Camera.main and starts hidden.
		_trackingTarget.camera = Camera.main;
		_trackingTarget.isActive = false;
		_trackingTarget.target = this.transform;

		GetComponent<Collider>().enabled = false;
		showChildren(false);
		

	}

	public void OnEnable() {
		Events.instance.AddListener<TargetPointEvent>(OnTargetPoint);
		Events.instance.AddListener<CarDestroyedEvent>(OnCarDestroyedEvent);
	}

	public void OnDisable(){
		Events.instance.RemoveListener<TargetPointEvent>(OnTargetPoint);
		Events.instance.RemoveListener<CarDestroyedEvent>(OnCarDestroyedEvent);
	}

	void OnTargetPoint( TargetPointEvent e)
	{
		if(e.target == this)
		{
			isTriggerd = false;
			// Each event replaces both hide settings, so a later event can turn off hiding
			// requested by an earlier one.
			hideByOnTrigger = e.hideByOnTrigger;
			HideIfThisCarIsDestroyd = e.HideIfThisCarIsDestroyd;
			if(e.enable) {

				GetComponent<Collider>().enabled = true;
				showChildren(true);
				showArrow = true;
			}
			else {
				GetComponent<Collider>().enabled = false;
				showChildren(false);
				showArrow = false;
			}
		}
	}

	void OnCarDestroyedEvent(CarDestroyedEvent e)
	{
		// With no linked object, destroyed-car events are ignored.
		if(HideIfThisCarIsDestroyd!= null && e.destroyedObject == HideIfThisCarIsDestroyd)
		{
			GetComponent<Collider>().enabled = false;
			showChildren(false);
			showArrow = false;
		}
	}

	void OnTriggerEnter(Collider other)
	{
		// Only the first Player-tagged entry after enabling raises the event; later entries are
		// ignored until the next TargetPointEvent.
		if(!isTriggerd && other.gameObject.tag == "Player"){

			isTriggerd = true;
		
			TargetPointReachedEvent evt = new TargetPointReachedEvent();
			evt.target = this;
			Events.instance.Raise(evt);

			if(hideByOnTrigger) {
				GetComponent<Collider>().enabled = false;
				showChildren(false);
				showArrow = false;
			}
		}
	}

	
	void showChildren(bool value)
	{
		// Only direct children are toggled; this object and its collider stay as set elsewhere.
		foreach(Transform i in transform)
		{
			i.gameObject.SetActive(value);
		}
	}
}
