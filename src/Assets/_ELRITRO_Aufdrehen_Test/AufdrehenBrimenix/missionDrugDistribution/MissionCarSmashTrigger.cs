/*
 * Sits on a car the player has to wreck. Start records the car's pose, builds a tracking marker
 * and deactivates the object. Setting isActive true later restores that pose with full health and
 * fresh smoke. Update turns lost health into smoke, and when health runs out the smoke explodes,
 * the deal's smash count drops and the object hides; the deal succeeds once the count reaches
 * zero.
 */
using UnityEngine;

public class MissionCarSmashTrigger : SmashTrigger {
	public TraffickingManager manager;
    private SmokeController _smoke;
	private HealthController _healthController;
    private TrackingTarget _trackingTarget;
	private UICamera _UICamera;

    private Vector3 startPosition;
    private Quaternion startRotation;

    /// <summary>
    /// Fetches the sibling HealthController on first use and caches it.
    /// </summary>
    public HealthController healthController
	{
		get
		{
			if (_healthController == null) {
       			_healthController = transform.GetComponent<HealthController>();
			}
			return _healthController;
		}
	}

    private SmokeController smoke
    {
        get
        {
            if (_smoke == null)
            {
                _smoke = transform.GetComponent<SmokeController>();
            }
            return _smoke;
        }
    }

    /// <summary>
	/// Update this instance.
	/// </summary>
	void Update () {
		if (healthController && smoke) {
            // Example: health 100 with 25 left gives emission 0.75, and at 0 left it reaches 1 and
            // the car blows up.
            smoke.emissionStrength = 1.0f - healthController.currentHealth / healthController.health;

            if (smoke.emissionStrength > 0)
            {
            }
            
            
            if (smoke.emissionStrength >= 1)
            {
                smoke.explode();
                MissionSmashTrigger_BreakableDestroyed();
                // The object is already hidden through isActive in the call above; this line
                // repeats that.
                this.gameObject.SetActive(false);
            }
		}
	}

    public override bool isActive
    {
        get { return gameObject.activeSelf; }
        set
        {
            if(_trackingTarget != null)
                _trackingTarget.isActive = value;

            gameObject.SetActive(value);

            if (value)
                showSelf();

            // The icon is set again on every toggle, so it follows whichever deal is current.
            if (_trackingTarget != null && TraffickingManager.Deal != null)
            {
                _trackingTarget.iconSprite = TraffickingManager.Deal.trackingTargetIcon;
            }
        }
    }

    public void showSelf()
    {
        // Restores the pose captured in Start, so each activation puts the car back at its
        // starting spot.
        transform.position = startPosition;
        transform.rotation = startRotation;
        GetComponent<Rigidbody>().velocity = Vector3.zero;

        if(healthController)
            healthController.reset();

        if(smoke)
            smoke.reset();
    }

	void Awake()
	{
	}

	private void MissionSmashTrigger_BreakableDestroyed(){
		
		if(TraffickingManager.Deal == null)
			return;

        // Setting false hides both the object and the marker and skips showSelf.
        isActive = false;

		TraffickingManager.Deal.smash.count--;
		
		// Example: with a smash count of 3, the third destroyed car succeeds the deal.
		if(TraffickingManager.Deal.smash.count <= 0){
			TraffickingManager.currentManager.SucceedDeal();
		}
	}
	
	void Start () {	

		UICamera _UICamera = (UICamera) FindObjectOfType(typeof(UICamera));
		
		if(trackingPrefab && _UICamera)
		{
            GameObject go = GameObject.Instantiate(trackingPrefab, _UICamera.transform.position, _UICamera.transform.rotation) as GameObject;
			_trackingTarget = go.GetComponent<TrackingTarget>();
			_trackingTarget.transform.parent = trackingTargetParent == null ? _UICamera.transform : trackingTargetParent.transform;
			_trackingTarget.transform.localScale = Vector3.one;

			_trackingTarget.setCollor( manager.trackingTargetColor);

			_trackingTarget.camera = Camera.main;
			_trackingTarget.target = transform;
		}

        // The pose is captured before the object is hidden, so later activations return to it.
        startPosition = transform.position;
        startRotation = transform.rotation;
        isActive = false;
	}
}
