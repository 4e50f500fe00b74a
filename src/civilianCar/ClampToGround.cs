/*
 * Keeps a rigidbody object on the ground. Start lowers it onto the first ground-layer surface
 * below it. Each frame, Update removes all spin except yaw and caps its world height at
 * distanceFromGround.
 */
using UnityEngine;

public class ClampToGround : MGBaseClass {

	public LayerMask groundLayers;
	public float distanceFromGround = 0.01f;
	
	Vector3 angularVelocity = Vector3.zero;
	Vector3 eulerAngles = Vector3.zero;
	Vector3 limitPosition = Vector3.zero;

	// Use this for initialization
	void Start () {

		RaycastHit hitInfo;
		if (Physics.Raycast(transform.position, -transform.up, out hitInfo, Mathf.Infinity, groundLayers))
		{
			if (hitInfo.distance > distanceFromGround)
			{

				Vector3 pos = transform.position;
				// The object lands just under the target gap. For example, a hit at y 2 with a gap
				// of 0.01 puts the object at 2.009.
				pos.y = hitInfo.point.y + distanceFromGround - 0.001f;
				transform.position = pos;
			}
		}
	}


	
	// Update is called once per frame
	void Update () {

		angularVelocity.y = m_rigidbody.angularVelocity.y;
		m_rigidbody.angularVelocity = angularVelocity;

		eulerAngles.y = transform.eulerAngles.y;

		
		// keep the y position at or below distanceFromGround
		limitPosition = transform.position;
		if (limitPosition.y > distanceFromGround)
		{
			limitPosition.y = distanceFromGround;
		}
		transform.position = limitPosition;

	}

}
