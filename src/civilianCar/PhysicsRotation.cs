using UnityEngine;

// Brings a car that was spun by a crash back upright, one physics step at a time: roll and pitch turn
// towards zero, the heading stays.
public static class PhysicsRotation
{
	public static float uprightSpeed = 5f;

	public static void rotate(Rigidbody body)
	{
		Transform t = body.transform;
		Quaternion upright = Quaternion.Euler(0f, t.eulerAngles.y, 0f);
		t.rotation = Quaternion.Slerp(t.rotation, upright, Mathf.Clamp01(Time.fixedDeltaTime * uprightSpeed));
		body.angularVelocity = Vector3.zero;
	}
}
