/*
 * Holds the scene's spawn points and waypoint lists, both globally and per named PathGroup, and
 * exposes itself through Singleton once Awake runs. Each spawn query uses the global spawnPoints
 * list when groupName is empty, otherwise that group's own list. The car-relative queries read the
 * player car's position and forward from GameManager.Player.car, so a player car must exist when
 * they are called. The finder methods return null when no point passes their filters.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class SpawnPointManager : MonoBehaviour {
	
	#region SpawnPoint
	[System.Serializable]
	public class SpawnPoint {
		public Vector3 position;
		public Vector3 direction;
		public WayPoints parent;
	}
	#endregion

	public List<SpawnPoint> spawnPoints;
	public List<WayPoints> wayPoints;
	public static SpawnPointManager Singleton { get; private set; }


	#region PathGroup
	public List<PathGroup> groups = new List<PathGroup>();
	#endregion

	void Awake () {
		Singleton = this;
	}

	/// <summary>
	/// A group name with no matching group yields an empty list and therefore null, not a pick from
	/// the global list.
	/// </summary>
	public  SpawnPoint getRandom(string groupName = "") {
		List<SpawnPoint> _spawnPoints = spawnPoints;
		if(groupName != string.Empty) {
			_spawnPoints = getGroupSpawnPoints(groupName);
		}
		if(_spawnPoints.Count == 0) {
			return null;
		}
		return _spawnPoints[Random.Range(0, _spawnPoints.Count)];
	}

	private PathGroup getGroupByName(string name) {
		foreach(PathGroup group in groups) {
			if(group.name == name) {
				return group;
			}
		}
		return null;
	}

	/// <summary>
	/// Unlike spawn points, a group name with no matching group falls back to the global wayPoints
	/// list.
	/// </summary>
	public List<WayPoints> getGroupWayPoints(string groupName = "") {
		List<WayPoints> _wayPoints = wayPoints;
		PathGroup group = getGroupByName(groupName);
		if(group != null) {
			_wayPoints = group.wayPoints;
		}
		return _wayPoints;
	}

	public List<SpawnPoint> getGroupSpawnPoints(string groupName = "") {
		List<SpawnPoint> _spawnPoints = new List<SpawnPoint>();
		PathGroup group = getGroupByName(groupName);
		if(group != null) {
			_spawnPoints = group.spawnPoints;
		}
		return _spawnPoints;
	}

	/// <summary>
	/// Rerolls while the pick is farther than range from the car, at most 51 times, then returns
	/// the last pick even if it is still out of range. The first pick comes from getRandom, so an
	/// empty list returns null before the loop.
	/// </summary>
	public  SpawnPoint getRandom(float range, string groupName = "") {
		List<SpawnPoint> _spawnPoints = spawnPoints;
		if(groupName != string.Empty) {
			_spawnPoints = getGroupSpawnPoints(groupName);
		}
		SpawnPoint toSpawn = getRandom(groupName);
		if(toSpawn == null) {
			return null;
		}
		Vector3 carPosition = GameManager.Player.car.transform.position;
		int counter = 0;
		while(Vector3.Distance(toSpawn.position, carPosition) > range) {
			toSpawn = _spawnPoints[Random.Range(0, _spawnPoints.Count)];
			counter ++;
			if(counter > 50) {
				break;
			}
		}
		return toSpawn;
	}

	/// <summary>
	/// Keeps points whose direction has a non-negative dot product with the car's backward vector,
	/// so they face within 90° of opposite the car, and returns the nearest one with no minimum
	/// distance.
	/// </summary>
	public SpawnPoint findReversDirectionToTheCar(string groupName = "") {
		List<SpawnPoint> _spawnPoints = spawnPoints;
		if(groupName != string.Empty) {
			_spawnPoints = getGroupSpawnPoints(groupName);
		}
		SpawnPoint result = null;
		float lastSqrMagnitude = Mathf.Infinity;
		Vector3 carPosition = GameManager.Player.car.transform.position;
		Vector3 carDirection = GameManager.Player.car.transform.forward;
		foreach(SpawnPoint point in _spawnPoints) {
			Vector3 spawnPointToCarPositionDifference = point.position - carPosition;
			float sqrMagnitudeDifference = spawnPointToCarPositionDifference.sqrMagnitude;
			float dotAngle = Vector3.Dot(point.direction, -carDirection);
			if(dotAngle < 0) {
				continue;
			}
			if(sqrMagnitudeDifference < lastSqrMagnitude) {
				result = point;
				lastSqrMagnitude = sqrMagnitudeDifference;
			}
		}
		return result;
	}

	/// <summary>
	/// The vector runs from the point to the car, so a positive dot with the car's forward means
	/// the point is behind the car; only points ahead or level are kept. minRange is compared with
	/// squared distance, so 900 means more than 30 units. The nearest such point wins, and its
	/// values are written with Debug.LogError.
	/// </summary>
	public SpawnPoint findDirectionToTheCar(string groupName = "", float minRange = 900) {
		List<SpawnPoint> _spawnPoints = spawnPoints;
		if(groupName != string.Empty) {
			_spawnPoints = getGroupSpawnPoints(groupName);
		}
		SpawnPoint result = null;
		float lastSqrMagnitude = Mathf.Infinity;
		Vector3 carPosition = GameManager.Player.car.transform.position;
		Vector3 carDirection = GameManager.Player.car.transform.forward;
		foreach(SpawnPoint point in _spawnPoints) {
			Vector3 spawnPointToCarPositionDifference = carPosition - point.position;
			float sqrMagnitudeDifference = spawnPointToCarPositionDifference.sqrMagnitude;
			float dotAngle = Vector3.Dot((spawnPointToCarPositionDifference).normalized, carDirection);
			if(dotAngle > 0) {
				continue;
			}
			if(sqrMagnitudeDifference < lastSqrMagnitude && sqrMagnitudeDifference > minRange) {
				result = point;
				lastSqrMagnitude = sqrMagnitudeDifference;
			}
		}
		if(result != null) {
			Debug.LogError("dotAngle = " + Vector3.Dot((carPosition - result.position).normalized, carDirection) + " ; currentDistance = " + (carPosition - result.position).sqrMagnitude + " ; carDir = " + carDirection);
		}
		return result;
	}

	/// <summary>
	/// Works like findDirectionToTheCar but on the XZ plane. A point is kept when the flat angle
	/// between car-to-point and the car's forward is at most 90°, so height differences do not
	/// affect the test. minRange is again a squared distance, so 900 means 30 units.
	/// </summary>
	public SpawnPoint findInFrontOfCar(string groupName = "", float minRange = 900) {
		List<SpawnPoint> _spawnPoints = spawnPoints;
		if(groupName != string.Empty) {
			_spawnPoints = getGroupSpawnPoints(groupName);
		}
		SpawnPoint result = null;
		float lastSqrMagnitude = Mathf.Infinity;
		Vector3 carPosition = GameManager.Player.car.transform.position;
		Vector3 carDirection = GameManager.Player.car.transform.forward;
		float dotAngle = 0f;
		foreach(SpawnPoint point in _spawnPoints) {
			Vector3 spawnPointToCarPositionDifference = point.position - carPosition;
			float sqrMagnitudeDifference = spawnPointToCarPositionDifference.sqrMagnitude;
			float angle = Vector2.Angle(new Vector2(spawnPointToCarPositionDifference.x, spawnPointToCarPositionDifference.z), new Vector2(carDirection.x, carDirection.z));
			if(angle > 90f) {
				continue;
			}
			if(sqrMagnitudeDifference < lastSqrMagnitude && sqrMagnitudeDifference > minRange) {
				result = point;
				lastSqrMagnitude = sqrMagnitudeDifference;
				dotAngle = angle;
			}
		}
		return result;
	}
	
	/// <summary>
	/// Each point shows as a sphere, a 3-unit vertical stalk and a line along its direction from
	/// the top of the stalk.
	/// </summary>
	private void OnDrawGizmos() {
		Gizmos.color = Color.yellow;
		foreach(SpawnPoint point in spawnPoints) {
			Gizmos.DrawWireSphere(point.position, 1f);
			Gizmos.color = Color.blue;
			Vector3 heightOffset = Vector3.up * 3f;
			Gizmos.DrawLine(point.position, point.position + heightOffset);
			Gizmos.color = Color.cyan;
			Gizmos.DrawLine(point.position + heightOffset, point.position + heightOffset + point.direction);
		}
	}
}
