/*
 * A raycast probe set up in the Inspector; the owner must assign transform before update runs,
 * because every position is taken from it. update casts from offSet in local space along the local
 * direction for distance units. It records a hit only for a non-trigger collider whose object
 * ignoreTags does not contain, and hitStrength and onHitPlayer read that stored result.
 */
using UnityEngine;

[System.Serializable]
public class Sensor {
	[HideInInspector] public Transform transform;
	private RaycastHit _hit;
	private bool _onHit = false;
	private bool _onHitPlayer = false;
	public float distance = 1f;
	public Vector3 direction = Vector3.forward;
	public Vector3 offSet = Vector3.zero;
	[HideInInspector] public LayerMask ignoreLayers = 4;
	[HideInInspector] public TagSelector ignoreTags = new TagSelector();

	public RaycastHit hit { get { return _hit; }}
	public bool onHit { get { return _onHit; }}
	public bool onHitPlayer { get { return _onHitPlayer; } }
	private Vector3 startPosition { get { return transform.TransformPoint(offSet); } }
	private Vector3 relativeDirection { get { return transform.TransformDirection(direction.normalized); } }
	private Vector3 endPosition { get { return startPosition + (relativeDirection * distance); } }

	/// <summary>
	/// Measured from the hit back to the ray's end and clamped to half the ray, so any hit in the
	/// nearer half maps to the top value 1 and a hit at the very end gives 0; with no hit the value
	/// is 0.
	/// </summary>
	public float hitStrength { 
		get {
			float strength = 0f; 
			if(onHit) {
				strength = Vector3.Distance(_hit.point, endPosition);
				strength = Mathf.Clamp(strength, 0f, distance * 0.5f);
				strength = Calculator.Map(strength, 0f, distance * 0.5f, 0f, 1f);
			}
			return strength;
		} 
	}

	public void update() {
		// ~ignoreLayers inverts the mask, so every layer except those set in it is tested.
		if(Physics.Raycast(startPosition, relativeDirection, out _hit, distance, ~ignoreLayers) && !_hit.collider.isTrigger && !ignoreTags.contains(_hit.collider.gameObject)) {
			_onHit = true;
			_onHitPlayer = _hit.collider.tag == "Player";
		} else {
			_onHit = false;
			_onHitPlayer = false;
		}
	}

	public void draw() {
		if(transform != null) {
			if(onHit) {
				Gizmos.color = Color.green;
			} else {
				Gizmos.color = Color.white;
			}
			Gizmos.DrawLine(startPosition, endPosition);
		}
	}
}
