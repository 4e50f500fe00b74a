/*
 * Sits on a chased AI car. Start caches the AIEscape and, when a prefab and a UI camera exist,
 * creates a tracking marker under the UI camera or under trackingTargetParent. The marker takes
 * its colour from the current manager and its icon from the active deal. In each frame where
 * AIEscape reports onChallengeTriggerd, the car lowers the deal's chase count, awards chase XP and
 * succeeds the deal at zero. isActive shows or hides the object and its marker together.
 */
using UnityEngine;

public class MissionCarChaseTrigger : MGBaseClass {
	public GameObject trackingPrefab;
	public GameObject trackingTargetParent;
    private TrackingTarget _trackingTarget;
	private UICamera _UICamera;

	private AIEscape _aIEscape;
	public AIEscape aiEscape { get { return _aIEscape; } }

	void Update () {
		// The check repeats every frame, so one count is taken for each frame the flag stays set.
		if (_aIEscape && _aIEscape.onChallengeTriggerd) {
            MissionSmashTrigger_BreakableDestroyed();
		}
	}

    public bool isActive
    {
		get{ return gameObject.activeSelf; }
		set{
            if(_trackingTarget != null)
                _trackingTarget.isActive = value;
            
            gameObject.SetActive(value);

            // Activation goes through showSelf, which uses the AIEscape cached in Start.
            if (value)
                showSelf();
		}
	}
	
	public void showSelf(){

		m_rigidbody.velocity = Vector3.zero;
		
		_aIEscape.show();	 
	}
	
	private void MissionSmashTrigger_BreakableDestroyed(){
		
		if(TraffickingManager.Deal == null)
			return;

		TraffickingManager.Deal.chase.count--;
		
		TopPanel.Singleton.settings.ui.level.addXP(TraffickingManager.Deal.chase.earnXP, true);
		
		// Example: a count of 2 drops to 1 on the first hit and to 0 on the second, which calls
		// SucceedDeal.
		if(TraffickingManager.Deal.chase.count <= 0){
			TraffickingManager.currentManager.SucceedDeal();
		}
	}
	
    void Start () {
		_aIEscape = gameObject.GetComponent<AIEscape>();
					
		// The camera found here goes into a local variable, and the _UICamera field stays unset.
		UICamera _UICamera = (UICamera) FindObjectOfType(typeof(UICamera));
		
		if(trackingPrefab && _UICamera)
		{
			GameObject go = GameObject.Instantiate(trackingPrefab, _UICamera.transform.position, _UICamera.transform.rotation) as GameObject;			
			_trackingTarget = go.GetComponent<TrackingTarget>();
			_trackingTarget.transform.parent = trackingTargetParent == null ? _UICamera.transform : trackingTargetParent.transform;
			_trackingTarget.transform.localScale = Vector3.one;

            if(TraffickingManager.currentManager != null)
                _trackingTarget.setCollor( TraffickingManager.currentManager.trackingTargetColor);

			_trackingTarget.camera = Camera.main;
			_trackingTarget.target = transform;

            if (_trackingTarget != null && TraffickingManager.Deal != null){
				_trackingTarget.iconSprite = TraffickingManager.Deal.trackingTargetIcon;

			}
		}
	}	
}
