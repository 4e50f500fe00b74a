using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps a pool of AICivilian instances that are created hidden in Awake. Each spawn shows one of
/// them at a random spawn point, at most once per nextCarSpawnDelay seconds, and only while fewer
/// than count are shown.
/// </summary>
public class CivilianSpawnManager : MonoBehaviour
{
	public GameObject prefab;
	public List<GameObject> prefabs;

	protected List<AICivilian> _buffer = new List<AICivilian>();

	protected float _currentDelay;

	protected int _showCount;

	public int count = 5;
	public float nextCarSpawnDelay = 5.0f;
	public float spawnRangeFromPlayer = 50.0f;
	public float destroyRangeFromPlayer = 200.0f;
	public LayerMask inTheWayLayerMask = 1;//  0:Default

	public int spawnToThePlayerDirectionInterval = 2;
	
	public int showCount {
		get {
			// The getter clamps again because _buffer may have grown or been filled since the
			// value was set, so the result always stays within 0.._buffer.Count.
			_showCount = Mathf.Clamp(_showCount, 0, _buffer.Count);
			return _showCount;
		}
		set {
			_showCount = Mathf.Clamp(value, 0, _buffer.Count);
		}
	}
	void Awake() {
		// Keeps the destroy range at least 20 beyond the spawn range. For example, a spawn range
		// of 50 gives a destroy range of at least 70.
		destroyRangeFromPlayer = Mathf.Clamp(destroyRangeFromPlayer,  spawnRangeFromPlayer + 20, float.PositiveInfinity);

		if (prefab != null && !prefabs.Contains(prefab))
		{
			prefabs.Add(prefab);
		}
		// Add all prefabs
		for (int i = 0; i < Mathf.Max(count, prefabs.Count); ++i)
		{
			// At least one prefab is required, or the modulo divides by zero. The loop runs at
			// least prefabs.Count times, and the modulo cycles through them, so 3 prefabs with
			// count 5 give the prefab order 0,1,2,0,1.
			GameObject go = (GameObject) Instantiate (prefabs[_buffer.Count % prefabs.Count], Vector3.zero, Quaternion.identity);
			go.name = "AICivilian _" + _buffer.Count;

			AICivilian value = go.GetComponent <AICivilian> ();
			_buffer.Add (value);

			// Add other properties
			value.playerOutesideRange = destroyRangeFromPlayer;
			value.civilianSpawnManager = this;

			// Hide
			value.hideSelf ();

			_currentDelay = 0;
		}

	}

	/// <summary>
	/// count always grows, but instances are only created once count reaches prefabs.Count.
	/// </summary>
	public void AddBuffer(int _count)
	{
		count += _count;
		if (count < prefabs.Count)
		{
			return;
		}

		for (int i = 0; i < _count; ++i)
		{
			GameObject go = (GameObject) Instantiate (prefabs[_buffer.Count % prefabs.Count], Vector3.zero, Quaternion.identity);
			go.name = "AICivilian _" + _buffer.Count;
			
			AICivilian value = go.GetComponent <AICivilian> ();
			_buffer.Add (value);
			
			// Add other properties
			value.playerOutesideRange = destroyRangeFromPlayer;
			value.civilianSpawnManager = this;
			
			// Hide
			value.hideSelf ();
			
			_currentDelay = 0;
		}


	}

	/// <summary>
	/// The given instances are added as they are. They are not named, hidden or linked back to this
	/// manager.
	/// </summary>
	public void AddBuffer(List<AICivilian> _aiCivilians)
	{
		count += _aiCivilians.Count;
		_buffer.AddRange(_aiCivilians);
	}

	void Update ()
	{
		if (SpawnPointManager.Singleton == null)
		{
			return;
		}

		if (showCount < count)
		{
			if (SpawnPointManager.Singleton.spawnPoints.Count > 0)
			{
				// Update the IVs
				_currentDelay += Time.deltaTime;

				// The delay keeps accumulating while the checks fail, so once it has passed, a
				// spawn is tried every frame until one succeeds.
				if (_currentDelay > nextCarSpawnDelay)
				{
					SpawnPointManager.SpawnPoint spawnPoint = SpawnPointManager.Singleton.getRandom(string.Empty);

					// If the order is correct pass the validations
					if (isWayPointDirectionFrontOfThePlayer(spawnPoint) && 
					    isCloseToThePlayer(spawnPoint.position) && 
					    isOutsideTheScreen(spawnPoint.position) && 
					    ! isThereAnythingInTheWay(spawnPoint.position) )
					{
						if (_buffer.Count >= count)
						{
							// Makes up to 10 random picks looking for an inactive instance. If
							// every pick is active, the delay is left as it is and the next frame
							// tries again.
							for (int i = 0; i < 10; ++i)
							{
								// will try can get it from 10 turns than give up and wait for next frame
								AICivilian ai = _buffer[Random.Range(0, _buffer.Count)];
								if (!ai.gameObject.activeSelf)
								{
									// Setup up the ai so it can run
									ai.startPoint = spawnPoint.parent;

									ai.showSelf (spawnPoint);
									
									// Reset the spawnDelay
									_currentDelay = 0;
									break;
								}
							}
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// If distance of the waypointPosition and car front direction is less than the spawnRangeFromPlayer return TRUE, else return FALSE
	/// </summary>
	/// <param name="_worldPosition">World position.</param>
	private bool isCloseToThePlayer(Vector3 _worldPosition)
	{
		if (GameManager.Singleton != null &&
		    GameManager.Player != null &&
		    GameManager.Player.car != null)
		{
			// Measured from a point spawnRangeFromPlayer ahead of the car. With 50, accepted
			// points lie within 50 of the spot 50 ahead, so up to 100 in front of the car.
			float distance = Vector3.Distance(_worldPosition,  GameManager.Player.car.transform.position + GameManager.Player.car.transform.forward * spawnRangeFromPlayer);
			if (distance < spawnRangeFromPlayer)
			{
				// the way point is close to the car around distance
				return true;
			}

			//  else return FALSE
			return false;
		}

		// If somehow not an in-game mode returns TRUE
		return true;
	}

	/// <summary>
	/// If the position is outside the screen return TRUE, else return FALSE
	/// </summary>
	private bool isOutsideTheScreen(Vector3 _worldPosition)
	{
		if (GameManager.Singleton == null ||
		    GameManager.Player == null ||
		    GameManager.Player.car == null)
		{
			// If somehow not an in-game mode returns TRUE
			return true;
		}

		if (Camera.main == null)
		{
			// no camera
			return false;
		}

		_worldPosition = Camera.main.WorldToViewportPoint(_worldPosition);

		// Adds a margin of 0.2 viewport units past each edge, so points just off the edge still
		// count as on screen.
		if (_worldPosition.x < -0.2f || _worldPosition.x > 1.2f  ||  _worldPosition.y < -0.2f || _worldPosition.y > 1.2f)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// If spawnpoint direction is too front of the player car direciton return false, else return true
	/// </summary>
	private bool isWayPointDirectionFrontOfThePlayer(SpawnPointManager.SpawnPoint spawnPoint)
	{

		bool result = true;
		if (GameManager.Singleton != null &&
		    GameManager.Player != null &&
		    GameManager.Player.car != null)
		{
			// get dot product from the spawn point direction and the player car direciton
			float dot = Vector3.Dot(spawnPoint.direction, GameManager.Player.car.transform.forward);

			// if out of range -90 ~ 90
			if (dot < 0)
			{
				result = true;
			}
			else
			{
				result = false;
				// 0 ~ 90

				if (Random.Range (0, spawnToThePlayerDirectionInterval) == 0)
				{
					result = true;
				}
			}
		}

		return result;
		
	}
	
	/// <summary>
	/// If any obstacle in the position return TRUE, else return FALSE
	/// </summary>
	private bool isThereAnythingInTheWay(Vector3 _worldPosition)
	{
		// Any collider within 5 units on inTheWayLayerMask blocks the spawn.
		if (Physics.CheckSphere(_worldPosition, 5.0f, (int)inTheWayLayerMask))
		{
			return true;
		}
		else
			return false;
	}

	
	void OnDrawGizmos()
	{
		// The same clamp as Awake, so the value set in the inspector is corrected while editing.
		destroyRangeFromPlayer = Mathf.Clamp(destroyRangeFromPlayer,  spawnRangeFromPlayer + 20, float.PositiveInfinity);

		Gizmos.DrawWireSphere(transform.position, 40);
	}
}
