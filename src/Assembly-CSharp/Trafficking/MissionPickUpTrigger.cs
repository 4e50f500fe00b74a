/*
 * Marks one collectible point. Start creates a tracking marker aimed at this object and hides
 * both, and the isActive property shows or hides them together. A Player entering the trigger
 * calls Pickup, which hides the point, lowers the running deal's pickup count and grants XP. The
 * last pickup ends the deal through TraffickingManager.
 */
using UnityEngine;

public class MissionPickUpTrigger : MonoBehaviour
{
	public GameObject trackingPrefab;
	public GameObject visualModel;
	
	private SphereCollider _sphereCollider;
	private TrackingTarget _trackingTarget;
	private UICamera _UICamera;
	public GameObject trackingTargetParent;

	private void Awake()
	{
		// Cached here so setRadius can resize the trigger.
		_sphereCollider = transform.GetComponent<SphereCollider>();
	}

	private void OnTriggerEnter(Collider other)
	{
		if (other.gameObject.tag == "Player")
		{
			Pickup();
		}
	}
	
	public void Pickup()
	{
		// Hiding first turns the object off, so it stops receiving trigger events and cannot be
		// collected twice.
		isActive = false;
		
		TraffickingManager.Deal.pickUp.count--;

		TopPanel.Singleton.settings.ui.level.addXP(TraffickingManager.Deal.chase.earnXP, true);

		// With count 3, the third pickup reaches 0. Without a MultiplayerUI that succeeds;
		// otherwise ObjectiveWin chooses success or failure.
		if (TraffickingManager.Deal.pickUp.count <= 0)
        {
            if (MultiplayerUI.Singleton == null || MultiplayerUI.Singleton.ObjectiveWin)
            {
                TraffickingManager.currentManager.SucceedDeal();
            }
            else
            {
                TraffickingManager.currentManager.FailDeal();
            }
		}
	}
	
	private void Start()
	{
		_UICamera = FindObjectOfType(typeof(UICamera)) as UICamera;
		
		// Expects a TraffickingManager on the parent for the marker colour.
		TraffickingManager manager = transform.parent.GetComponent<TraffickingManager>();
		
		if (trackingPrefab && _UICamera)
		{
			GameObject gb = (GameObject) Instantiate(trackingPrefab, _UICamera.transform.position, _UICamera.transform.rotation);
			_trackingTarget = gb.GetComponent<TrackingTarget>();
			_trackingTarget.transform.parent = (trackingTargetParent == null) ? _UICamera.transform : trackingTargetParent.transform;
			_trackingTarget.transform.localScale = Vector3.one;
			
			_trackingTarget.setCollor(manager.trackingTargetColor);
			_trackingTarget.camera = Camera.main;
			_trackingTarget.target = transform;
		}
		
		isActive = false;
	}

	public void setRadius(float _radius)
	{
		_sphereCollider.radius = _radius;
	}

	public bool isActive
	{
		get
		{
			return gameObject.activeSelf;
		}
		
		set
		{
			if (_trackingTarget != null)
			{
				_trackingTarget.isActive = value;
			}
			
			gameObject.SetActive(value);

			// The icon is refreshed only while a deal exists, so points shown during a deal get
			// its icon.
			if (_trackingTarget != null && TraffickingManager.Deal != null)
			{
				_trackingTarget.iconSprite = TraffickingManager.Deal.trackingTargetIcon;
			}
		}
	}
}
