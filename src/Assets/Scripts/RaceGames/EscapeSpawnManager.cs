/*
 * Spawns one AI escaper car near the player after a random delay, by asking a race server handler
 * for opponent data and building the car when that data comes back. Start caches the scene's
 * waypoints and the player's CarTrace, resets the timer, subscribes cruiseOpponentDataLoaded to
 * the handler's RaceDataLoaded event and sets up the challenge UI and an arrow or radar tracker.
 * Update counts time and, once a spawn spot passes the screen and obstacle checks, requests a
 * match result and pauses further requests. The callback instantiates the car at that stored spot,
 * turns it into an escaper, points the tracker at it and raises EscaperSpawned. Awake sets
 * Singleton, which the static accessors and isThereAnythingInTheWay read.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class EscapeSpawnManager : MonoBehaviour
{
	public Camera _UICamera;
	public GameObject challengeUIPrefab;
	private RaceChallengeUI _challengeUI;
	public static RaceChallengeUI ChallengeUI {
		get {
			return Singleton._challengeUI;
		}
	}

	public enum CarSelection
	{
		Manually,
		SameAsThePlayerCar
	}

	public TrackingTarget.HideType hideArrow = TrackingTarget.HideType.OnScreen;
	public enum TrackingType {None, Radar, Arrow}
	public TrackingType trackingType = TrackingType.None;
	public TrackingTarget.TrackingBehavior arrowBehaviour = TrackingTarget.TrackingBehavior.PingExact;
	public float arrowOnTime = 1f;
	public float arrowOffTime = 2f;
	public bool arrowResize = true;
	public GameObject trackingTargetPrefab;
	public GameObject trackingTargetParent;
	public GameObject pulsePrefab;
	public Color trackingTargetColor = Color.yellow;
	private TrackingTarget _trackingTarget;

	public float minSpawnDelay = 5;
	public float maxSpawnDelay = 10;
	public float minSpawnRangeFromPlayer = 10;
	public float maxSpawnRangeFromPlayer = 60;
	public LayerMask inTheWayLayerMask = 1 ;
	public bool spawnToThePlayerDirection = true;
	public CarSelection carSelection = CarSelection.SameAsThePlayerCar;
	public string selectedCarName = "Audi_A1";
	public Radar radarUi;

	/// <summary>
	/// _currentDelay counts up in Update and is compared with _nextDelay, which reset draws at
	/// random.
	/// </summary>
	private float _currentDelay = 0;
	private float _nextDelay = 0;
	private WayPoints[] _wayPoints;
	/// <summary>
	/// Cleared when a match result is requested and set again only when the callback receives
	/// non-null data.
	/// </summary>
	private bool _canLoadFromServer = true;

	/// <summary>
	/// The escaper currently spawned; while it is non-null Update requests nothing, and reset
	/// clears it so another can spawn.
	/// </summary>
	private AIEscape _buffer;
	private WayPoints _currentWayPoint;
	private ServerRaceData _currentServerData;
	private RaceServerHandler serverHandler;

	public static ServerRaceData CurrentServerData {
		get { return Singleton._currentServerData; }
	}

	public static EscapeSpawnManager Singleton {get; private set;}	


	public delegate void EscaperEvent(GameObject go);

	public event EscaperEvent EscaperSpawned;
	
	private CarTrace playerCarTrace;
	private Vector3 spawnPosition;
	
	void Awake () {
		Singleton = this;
	}

	void Start ()
	{
		_wayPoints = (WayPoints[])FindObjectsOfType(typeof(WayPoints));
		playerCarTrace = GameManager.Player.car.GetComponent<CarTrace>();
		reset();
		setRaceDataEvent();

		if(challengeUIPrefab && _UICamera)
		{ 
			GameObject rUI = (GameObject)Instantiate(challengeUIPrefab, Vector3.zero, Quaternion.identity);
			_challengeUI = rUI.GetComponent<RaceChallengeUI>();
			_challengeUI.transform.parent = _UICamera.transform;
			_challengeUI.transform.localScale = Vector3.one;
			_challengeUI.transform.localPosition = Vector3.one;
			_challengeUI.hide();

			switch(trackingType)
			{
				case TrackingType.Arrow:
				GameObject target = (GameObject)Instantiate(trackingTargetPrefab, ((Component)_UICamera.GetComponent<Camera>()).transform.position, ((Component)_UICamera.GetComponent<Camera>()).transform.rotation);
					_trackingTarget = target.GetComponent<TrackingTarget>();
					// Parents the arrow to trackingTargetParent when one is assigned, otherwise to
					// the UI camera.
					_trackingTarget.transform.parent = (!(trackingTargetParent == null)) ? trackingTargetParent.transform : _UICamera.transform;
					_trackingTarget.transform.localScale = Vector3.one;
					_trackingTarget.setCollor(trackingTargetColor);
					_trackingTarget.behaviour = arrowBehaviour;
					_trackingTarget.onTime = arrowOnTime;
					_trackingTarget.offTime = arrowOffTime;
					_trackingTarget.resize = arrowResize;
					_trackingTarget.hideWhen = hideArrow;
					_trackingTarget.camera = Camera.main;
					_trackingTarget.isActive = false;
					break;
	
				case TrackingType.Radar:
					radarUi.isActive = false;
					break;
			}
		}
	}

	void Update()
	{
		if(_canLoadFromServer)
		{
			_currentDelay += Time.deltaTime;
			
			// A spawn is attempted only when no escaper exists, the delay has passed, no deal is
			// active and the scene has waypoints.
			if(_buffer == null && _currentDelay > _nextDelay && TraffickingManager.Deal == null && _wayPoints.Length > 0)
			{
				// Waits for ten trace points; with twelve points, Count - 4 picks index 8, the
				// fourth-last recorded point.
				if(playerCarTrace != null && playerCarTrace.traces.Count < 10)
					return;
				spawnPosition = playerCarTrace.traces[playerCarTrace.traces.Count - 4];
				// The spot must be outside the camera view and free of colliders; otherwise the
				// check repeats next frame.
				if(!isOutsideTheScreen(spawnPosition) || isThereAnythingInTheWay(spawnPosition))
					return;
				
				if(serverHandler)
				{
					// The timer restarts and loading pauses until cruiseOpponentDataLoaded sets
					// _canLoadFromServer again.
					serverHandler.GetMatchResult();
					_currentDelay = 0;
					_canLoadFromServer = false;
				}
			}
		}
	}

	public GameObject getSelectedPrefab(string carName)
	{
		// Falls back to the first prefab when no name matches.
		GameObject prefab = GameManager.Player.carPrefabs[0];

		// The name matched is the player's current car or selectedCarName, depending on
		// carSelection.
		if(carSelection == CarSelection.SameAsThePlayerCar) {
			carName = GameManager.Player.currentCarName;
		} else if(carSelection == CarSelection.Manually) {
			carName = selectedCarName;
		}

		foreach(var p in GameManager.Player.carPrefabs)
		{
			// Substring match, so "A1" would match a prefab named "Audi_A1"; the first hit in list
			// order wins.
			if(p.name.Contains(carName))
			{
				prefab = p;
				break;
			}
		}

		return prefab;
	}

	public void convertToEscaper (GameObject obj) {
		// Collection 0 is switched off and collection 1 on, which swaps the car's behaviour set.
		ComponentSwitcher cSwitcher = obj.GetComponent<ComponentSwitcher>();
		cSwitcher.componentCollections[0].enable(false);
		cSwitcher.componentCollections[1].enable(true);
		
		if(pulsePrefab != null) {
			GameObject go = (GameObject)Instantiate(pulsePrefab);
			go.transform.parent = obj.transform;
			go.transform.localPosition = Vector3.zero;
		}
	}

	public void reset()
	{
		// Random.Range with floats can return either bound, so the delay lies within
		// [minSpawnDelay, maxSpawnDelay].
		_nextDelay = Random.Range(minSpawnDelay, maxSpawnDelay);
		_currentDelay = 0;
		_buffer = null;
	}

	bool isInsideTheRange( Vector3 _worldPosition)
	{
		// Without a player car every position counts as in range.
		if(GameManager.Singleton != null && GameManager.Player != null && GameManager.Player.car != null)
		{	
			float distance = Vector3.Distance(_worldPosition, GameManager.Player.car.transform.position);
			// Both bounds are exclusive: with defaults, 10 or 60 units away is rejected and 30
			// accepted.
			if(distance > minSpawnRangeFromPlayer && distance < maxSpawnRangeFromPlayer)
				return true;
			return false;
		}
		return true;
	}

	public static bool isOutsideTheScreen(Vector3 _worldPosition)
	{
		if(GameManager.Singleton == null || GameManager.Player == null || GameManager.Player.car == null)
			return true;

		_worldPosition = Camera.main.WorldToViewportPoint(_worldPosition);
		// Allows a 0.2 margin beyond the viewport, so viewport x 1.1 still counts as on screen and
		// 1.25 as off.
		if(_worldPosition.x < -0.2f || _worldPosition.x > 1.2f || _worldPosition.y < -0.2f || _worldPosition.y > 1.2f)
			return true;

		return false;
	}

	bool isWayPointDirectionFrontOfThePlayer(WayPoints _wayPoint)
	{
		bool isDirectionFront = true;
		if(GameManager.Singleton != null && GameManager.Player != null && GameManager.Player.car != null)
		{	
			float dDirection = Vector3.Dot(_wayPoint.direction, GameManager.Player.car.transform.forward);
			if(dDirection < 0 )
			{
				isDirectionFront = true;
			}
		}
		return isDirectionFront;
	}

	public static bool isThereAnythingInTheWay(Vector3 _worldPosition)
	{
		// Tests a one-unit sphere against Singleton.inTheWayLayerMask.
		if( Physics.CheckSphere( _worldPosition, 1, Singleton.inTheWayLayerMask ) )
			return true;

		return false;
	}

	private void cruiseOpponentDataLoaded( ServerRaceData _data, bool error )
	{
		// On error the request is re-sent at once and _canLoadFromServer stays false.
		if( error )
		{
			serverHandler.GetMatchResult();
			return;
		}

		Debug.Log("Cruise Data is loaded");

		_currentServerData = _data;
		if( _currentServerData != null )
		{
			// Shares the opponent data with the preview scene and lets Update request again.
			GameManager.previewSceneData.serverRaceData = _currentServerData;
			_canLoadFromServer = true;

			if(_buffer == null)
			{
				// Spawns at the position stored by Update, facing the same way as the player car.
				GameObject cruiseCar = (GameObject)GameObject.Instantiate(getSelectedPrefab(_currentServerData.carName), spawnPosition, GameManager.Player.car.transform.rotation);
				cruiseCar.name = cruiseCar.name.Replace("Clone", "Escaper");
				
				Collider[] childColliders = cruiseCar.GetComponentsInChildren<Collider>();
				// Colliders on the Player layer move to Default and all lose their tag, so the
				// copied player prefab is not taken for the player.
				foreach(var cc in childColliders)
				{
					if(cc.gameObject.layer == LayerMask.NameToLayer("Player")) {
						cc.gameObject.layer = LayerMask.NameToLayer("Default");
					}
					cc.gameObject.tag = "Untagged"; 
				}
				
				convertToEscaper(cruiseCar);
				
				DecalSelector decalSelector = cruiseCar.GetComponentInChildren<DecalSelector>();
				ClanServerHandler cch = FindObjectOfType<ClanServerHandler>();
				// A negative gang symbol means no decal; otherwise it indexes the
				// ClanServerHandler's gang decal materials.
				decalSelector.setMaterial(_data.opponentGangSymbol < 0 ? DecalSelector.emptyMat : cch.GangDecalMaterials[_data.opponentGangSymbol]);
				
				_buffer = cruiseCar.GetComponent<AIEscape>();
				_buffer.startPoint = _currentWayPoint;
				_buffer.scapeSpawnManager = this;
				_buffer.applyConstantSpeedByStart(4f);
							
				switch(trackingType)
				{
					case TrackingType.Arrow:
						_trackingTarget.target = cruiseCar.transform;
						_trackingTarget.isActive = true;
						break;
		
					case TrackingType.Radar:
						radarUi.target = cruiseCar.transform;
						radarUi.isActive = true;
						break;
				}
				
				// Subscribers get the new car only after it is fully set up and tracked.
				if(EscaperSpawned != null)		
					EscaperSpawned(cruiseCar);
			}
		}else{
			_currentServerData = new ServerRaceData();
		}
	}

	public void setRaceDataEvent()
	{
		// Called once from Start; without a handler no spawns can be requested.
		serverHandler = (RaceServerHandler)FindObjectOfType(typeof(RaceServerHandler));
		if(serverHandler)
			serverHandler.RaceDataLoaded += cruiseOpponentDataLoaded;
		else
			Debug.Log("RaceServerHandler == null");
	}
	
	private WayPoints findClosestWayPoint ()
	{
		float dis = Mathf.Infinity;
		WayPoints closestWp = null;
		foreach (var wp in _wayPoints)
		{	
			Vector3 direction = wp.transform.position - GameManager.Player.car.transform.position;
			float dis2 = direction.sqrMagnitude;
			// Waypoints whose direction points along the player's backward vector are skipped, so
			// with the player facing +z a waypoint pointing -z is ignored.
			float dFront = Vector3.Dot(wp.direction, -GameManager.Player.car.transform.forward);
			if(dFront > 0)
				continue;

			// Compares squared distances; returns null when every waypoint is skipped.
			if ( dis2 < dis )
			{
				closestWp = wp;
				dis = dis2;
			}
		}
		return closestWp;
	}

	private void OnDrawGizmos () 
	{
		// Marks the closest forward-facing waypoint once the trace holds more than ten points.
		if(playerCarTrace != null && playerCarTrace.traces.Count > 10) 
		{
			Gizmos.DrawSphere(findClosestWayPoint().transform.position, 1);
		}
	}
}
