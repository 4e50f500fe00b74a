/*
 * Steers a car along a flat list of waypoint positions by rotating its transform each physics
 * step; position is not changed here. init builds the route once: findPath chains WayPoints pieces
 * from startPoint, and each piece's points are appended to _path. In FixedUpdate,
 * nextPointController advances the target index and follow turns the car toward a point just ahead
 * of its projection on the segment from the previous point to the current one.
 */
using UnityEngine;
using System.Collections.Generic;

public class RaceFollowPath : MonoBehaviour {
	public WayPoints startPoint;
	public WayPoints[] wayPoints;
	private List<Vector3> _path = new List<Vector3>();
	/// <summary>
	/// Aims one unit past the projected point along the segment, since pathDirection is normalized.
	/// </summary>
	public Vector3 lookAtDirection { get { return (pointOnTheLine + pathDirection - transform.position).normalized; } }
	public Vector3 currentPointDirection { get { return (currentPoint - transform.position).normalized; } }
	/// <summary>
	/// True when (currentPoint - pointOnTheLine) points differently from (currentPoint -
	/// previewPoint), using Unity's approximate Vector3 comparison, or at index 0, where both
	/// indexes clamp to 0 and pathDirection is zero.
	/// </summary>
	public bool onChangeNextPoint { get { return pointDirection != pathDirection || currentIndex == 0; } }

	private int _currentIndex = 0;
	/// <summary>
	/// Advances at most two places per call. Stepping past the last index sets endOfThePath and
	/// then clamps back: with 3 points, index 2 becomes 3, flags the end and returns to 2. A target
	/// within 0.001 of the previous point, such as a repeated point, is skipped so that
	/// pathDirection does not become zero.
	/// </summary>
	public void nextPointController() {
		if (onChangeNextPoint) {
			_currentIndex ++;
			if (_currentIndex == _path.Count) {
				_endOfThePath = true;
			}
			_currentIndex = Mathf.Clamp(_currentIndex, 0, _path.Count-1);
			if(Vector3.Distance(currentPoint, previewPoint) < 0.001f) {
				_currentIndex ++;
			}
			_currentIndex = Mathf.Clamp(_currentIndex, 0, _path.Count-1);
		}
	}

	private bool _endOfThePath = false;
	public float linePointToEndPointDistance { get{ return Vector3.Distance(pointOnTheLine, currentPoint); } }
	public float linePointToCarDistance { 
		get { 
			return Vector3.Distance(pointOnTheLine, transform.position);
		} 
	}
	public int maxPathPartsCount = 20;
	public bool endOfThePath {
		get {
			return _endOfThePath;
		}
		set {
			_endOfThePath = value;
		}
	}
	public List<Vector3> path {
		get {
			return _path;
		}
	}
	private Vector3 pointToCarDirection { get { return (transform.position - pointOnTheLine).normalized; } }
	public Vector3 pointDirection { get { return (currentPoint - pointOnTheLine).normalized; } }
	public Vector3 pathDirection { get { return (currentPoint - previewPoint).normalized; } }
	private Vector3 pointOnTheLine { 
		get {
			return Calculator.PointOnTheLine(previewPoint, currentPoint, transform.position);
		} 
	}
	/// <summary>
	/// These clamped views keep path lookups in range, with previewIndex one behind and both at 0
	/// at the start. An empty path would give Clamp(x, 0, -1), which FixedUpdate avoids by checking
	/// the count first.
	/// </summary>
	private int currentIndex { 
		get { 
			return Mathf.Clamp(this._currentIndex, 0, _path.Count - 1); 
		} 
	}
	private int previewIndex { 
		get { 
			return Mathf.Clamp(this._currentIndex - 1, 0, path.Count - 1); 
		} 
	}
	private Vector3 currentPoint { get { return path[currentIndex]; } }
	private Vector3 previewPoint {
		get {
			return path[previewIndex];
		}
	}
	
	public virtual void Start() {
		init();
	}
	public virtual void FixedUpdate() {
		if(_path.Count > 0) {
			nextPointController();
			follow();
		}
	}

	/// <summary>
	/// Appends to _path, so reset clears the list before calling this; otherwise the route would be
	/// duplicated.
	/// </summary>
	private void init() {
		wayPoints = findPath();
		foreach(WayPoints point in wayPoints) {
			this._path.AddRange(point.points);
		}
	}
	
	/// <summary>
	/// The rebuilt route may differ from the last one, because findPath picks straight-piece exits
	/// at random.
	/// </summary>
	public void reset() {
		_currentIndex = 0;
		_endOfThePath = false;
		_crashed = false;
		_path.Clear();
		init();
	}

	/// <summary>
	/// The Vector2 converts to (1,0,0), which is used until follow has run once.
	/// </summary>
	private Vector3 previewPathDirection = Vector2.right;
	private Vector3 previewLookAtDirection = Vector2.right;
	private float damping = 6f;
	public float sidewaysGrip = 1.5f;
	protected bool _crashed = false;
	/// <summary>
	/// Walks at most maxPathPartsCount pieces. A straight piece picks uniformly among whichever of
	/// its forward, left and right links are set; any other piece follows its curve's forward link;
	/// a missing link ends the walk. With the default of 20, a loop of linked pieces still stops
	/// after 20 entries, repeating pieces.
	/// </summary>
	public WayPoints[] findPath() {
		List<WayPoints> points = new List<WayPoints>();
		WayPoints point = this.startPoint;
		for(int i = 0; i < maxPathPartsCount; i ++) {
			if(point == null)
				return points.ToArray();
			points.Add(point);
			StraightPoints straight = point.transform.GetComponent<StraightPoints>();
			CurvePoints curve = point.transform.GetComponent<CurvePoints>();
			if(straight) {
				List<WayPoints> p = new List<WayPoints>();
				if(straight.nextDirection.forward)
					p.Add(straight.nextDirection.forward);
				if(straight.nextDirection.left)
					p.Add(straight.nextDirection.left);
				if(straight.nextDirection.right)
					p.Add(straight.nextDirection.right);
				if(p.Count > 0) {
					int index = Random.Range(0, p.Count);
					point = p[index];
				} else {
					point = null;
				}
			} else {
				if(curve && curve.nextDirection.forward)
					point = curve.nextDirection.forward;
				else
					point = null;
			}
		}
		return points.ToArray();
	}
	/// <summary>
	/// Blend rates scale with fixedDeltaTime * damping. At 0.02 s and damping 6, follow blends 0.12
	/// toward lookAtDirection when the segment direction changed since the last step, or 0.18
	/// toward pathDirection when it did not. It adds 0.024 toward lookAtDirection when the car is
	/// more than 0.9 units off the line, and rotates by 0.24.
	/// </summary>
	public virtual void follow() {
		if(!endOfThePath) {
			float angle = Vector3.Angle(previewPathDirection, pathDirection);
			if(angle != 0f) {
				previewLookAtDirection = Vector3.Lerp(previewLookAtDirection, lookAtDirection, Time.fixedDeltaTime * damping);
			} else {
				previewLookAtDirection = Vector3.Lerp(previewLookAtDirection, pathDirection, Time.fixedDeltaTime * damping * 1.5f);
			}
			
			if(linePointToCarDistance > 0.9f) {
				previewLookAtDirection = Vector3.Lerp(previewLookAtDirection, lookAtDirection, Time.fixedDeltaTime * damping * 0.2f);
			}
			transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(previewLookAtDirection, Vector3.up), Time.fixedDeltaTime * damping * 2f);
			previewPathDirection = pathDirection;
		}
	}

	private void OnDrawGizmos() {
		if(_path.Count > 0) {
			Gizmos.color = Color.green;
			Gizmos.DrawLine(transform.position, currentPoint);
			Gizmos.color = Color.red;
			Gizmos.DrawLine(transform.position, pointOnTheLine);
		}
	}
}
