/*
 * Runs chase-type deals. startDeal stores the deal and either arms spawning, when the deal needs
 * kills but has no chase cars yet, or shows the chase cars it has. It then starts the timer. While
 * spawning is armed, Update places escapers one per suitable frame on the player's trail, off
 * screen and where nothing blocks them, until smashAmount exist. A timeout calls unsucceed, which
 * fines the investment, and succeedDeal pays out; both hide the deal's objects, clear the deal and
 * disable this component.
 */
using System;
using System.Linq;
using UnityEngine;

public class MissionChaseController : MissionController {
        
    public delegate void EscaperEvent(GameObject go);
    /// <summary>
    /// Raised for each escaper that is spawned here or added through addToBuffer.
    /// </summary>
    public event EscaperEvent EscaperSpawned;

    private TraffickingDeal _deal;
    public GameObject pulsePrefab;
    /// <summary>
    /// The default value checks layer 0 only.
    /// </summary>
    public LayerMask inTheWayLayerMask = 1 << 0;
    private CarTrace playerCarTrace;
    private Vector3 spawnPosition;
    private bool canSpawn;
    private int spawnedCount;
            
    private void Start()
    {
        topPanel = TopPanel.Singleton;

        if (GameManager.Player.car != null)
        {
            playerCarTrace = GameManager.Player.car.GetComponent<CarTrace>();
        }
    }
    
    public TraffickingDeal deal
    {
        get { return _deal; }
    }

    public void startDeal(TraffickingDeal _deal)
    {		
        this._deal = _deal;

        // Example: smashAmount 3 with an empty list arms spawning, a non-empty list is shown, and
        // 0 does neither.
        if (_deal.chase.smashAmount > 0 && _deal.chase.smashables.Count <= 0)
        {
            spawnChase();
        }
        else if (_deal.chase.smashAmount > 0)
        {
            _deal.chase.show(true);
        }
        		
        TraffickingManager.currentManager.timerUI.isActive = true;
        TraffickingManager.currentManager.timerUI.init(_deal.withTime, _deal.time);
    }

    void spawnChase()
    {
        canSpawn = true;
        spawnedCount = 0;
    }

    public void convertToEscaper(GameObject obj)
    {
        ComponentSwitcher switcher = obj.GetComponent<ComponentSwitcher>();
        // Expects at least two collections: the first is switched off and the second on, which
        // turns the car into an escaper.
        switcher.componentCollections[0].enable(false);
        switcher.componentCollections[1].enable(true);
        
        if (pulsePrefab != null)
        {
            GameObject instance = Instantiate(pulsePrefab) as GameObject;
            instance.transform.parent = obj.transform;
            instance.transform.localPosition = Vector3.zero;
        }
    }

    GameObject getSelectedPrefab()
    {
        // Falls back to the first prefab when no prefab name contains currentCarName.
        GameObject carPrefab = GameManager.Player.carPrefabs[0];
        
        foreach(var go in GameManager.Player.carPrefabs)
        {
            if(go.name.Contains(GameManager.Player.currentCarName))
            {
                carPrefab = go;
                break;
            }
        }

        return carPrefab;
    }

	public void succeedDeal()
	{

		if(TraffickingManager.currentManager.missionCompleteUI != null)
		{
			TraffickingManager.currentManager.missionCompleteUI.show(_deal);
		}		

		TraffickingManager.currentManager.timerUI.isActive = false;

		// The payout is cast to int, so any fraction is dropped.
		GameManager.Player.cash += (int)_deal.payout;

		// The static deal is cleared while _deal still holds the reference needed for the hide
		// calls below.
		TraffickingManager.Deal = null;

        _deal.smash.show(false);
        _deal.chase.show(false);

		this.enabled = false;
        _deal = null;
	}

	public void unsucceed()
	{
		_deal.missionObstructionsGroup.hide();
			
		TraffickingManager.currentManager.showmissionFailedUI(
			_deal,
			_deal.withTime && TimerUI.Singleton.timeOut
		);

		TraffickingManager.currentManager.timerUI.isActive = false;

        _deal.smash.show(false);
        _deal.chase.show(false);

		// Example: cash 200 with an investment of 500 is floored to 0.
		GameManager.Player.cash = (int)Mathf.Max (0, GameManager.Player.cash - _deal.investment);
		
		_deal = null;
		
		TraffickingManager.Deal = null;
        TraffickingManager.state = TraffickingManager.State.NoDeal;
        this.enabled = false;
	}
    
	void Update () {
        if (_deal == null)
            return;

		// Timeout is checked before spawning, so a late spawn can't happen after failure.
		if(TraffickingManager.currentManager.timerUI.timeOut){
			unsucceed();
			return;
		}

        if (topPanel == null)
        {
			topPanel = TopPanel.Singleton;
        }

        if (canSpawn)
        {
            // While spawning is armed, the remaining count is reset to the full smashAmount every
            // frame.
            _deal.chase.count = _deal.chase.smashAmount;


            // Waits for at least 10 trail points, then takes the fourth from last, e.g. index 8
            // when there are 12.
            if (playerCarTrace == null || playerCarTrace.traces.Count < 10)
                return;

            spawnPosition = playerCarTrace.traces[playerCarTrace.traces.Count - 4];
            
            // A spawn happens only on a frame where the point is off screen and clear; otherwise
            // it is tried again next frame.
            if (!isOutsideTheScreen(spawnPosition) || isThereAnythingInTheWay(spawnPosition))
                return;
                        
            GameObject go = Instantiate(_deal.chase.chasePrefab, spawnPosition, GameManager.Player.car.transform.rotation) as GameObject;
            convertToEscaper(go);

            var aiEscape = go.GetComponent<AIEscape>();
            aiEscape.mode = AIEscape.Mode.Opponent;            
            
            MissionCarChaseTrigger trigger = go.GetComponent<MissionCarChaseTrigger>();
            _deal.chase.smashables.Add(trigger);
            
            trigger.enabled = true;            
            trigger.trackingTargetParent = base.GetComponent<TraffickingManager>().trackingTargetParent;
            
            if (EscaperSpawned != null)
                EscaperSpawned(go);

            spawnedCount++;

            // Example: with smashAmount 3, spawning stops after the third car.
            canSpawn = (spawnedCount < _deal.chase.smashAmount);
        }
	}

    /// <summary>
    /// Registers an existing escaper and raises smashAmount and count by one. If spawning is armed,
    /// the target moves too, e.g. spawned 1 of 3 becomes 2 of 4, and spawning goes on. Needs an
    /// active deal.
    /// </summary>
    public void addToBuffer(AIEscape _escaper)
    {
        var trigger = _escaper.GetComponent<MissionCarChaseTrigger>();
        _deal.chase.smashables.Add(trigger);

        trigger.enabled = true;
        trigger.trackingTargetParent = base.GetComponent<TraffickingManager>().trackingTargetParent;

        spawnedCount++;
        _deal.chase.smashAmount++;
        _deal.chase.count = _deal.chase.smashAmount;

        if (EscaperSpawned != null)
            EscaperSpawned(_escaper.gameObject);

        canSpawn = (spawnedCount < _deal.chase.smashAmount);
    }

    public bool isOutsideTheScreen(Vector3 _worldPosition)
    {      
			
		
            // Counts as off screen when there is no game manager, player or car.
            if (GameManager.Singleton == null || GameManager.Player == null || GameManager.Player.car == null)
                return true;

            // Viewport coordinates run from 0 to 1; the 0.2 margin means a point at x 1.1 still
            // counts as on screen.
            _worldPosition = Camera.main.WorldToViewportPoint(_worldPosition);
			
            if (_worldPosition.x < -0.2f || _worldPosition.x > 1.2f || _worldPosition.y < -0.2f || _worldPosition.y > 1.2f)
            {                
                return true;
            }        

        return false;
    }

    public bool isThereAnythingInTheWay(Vector3 _worldPosition)
    {
        // A 1-unit sphere at the point, tested against inTheWayLayerMask.
        if (Physics.CheckSphere(_worldPosition, 1f, inTheWayLayerMask))
            return true;        

        return false;
    }
}
