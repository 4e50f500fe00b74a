/*
 * Spins this object's parent each frame by adding rotationVector times rotationSpeed degrees per
 * second to the parent's local Euler angles.
 */
using UnityEngine;

public class CameraRotate : MonoBehaviour {

	public float rotationSpeed;
	public Vector3 rotationVector;

	void Update () 
	{
		// Example: a vector of (0, 1, 0) at speed 30 turns the parent 30 degrees per second about
		// its Y axis.
		Vector3 rotate = new Vector3(rotationVector.x * rotationSpeed * Time.deltaTime, 
									 rotationVector.y * rotationSpeed * Time.deltaTime, 
									 rotationVector.z * rotationSpeed * Time.deltaTime);

		Vector3 rot = transform.parent.localRotation.eulerAngles + rotate;

		transform.parent.localRotation = Quaternion.Euler(rot);
	}
}
