using UnityEngine;

// The main camera's rig on the player car in the city (cruise) scenes: follows behind the car, orbits it on
// result screens (OrbitSpeed degrees per second), or keeps a fixed heading (Static, used by tap steering).
public class CruiseCamera : MonoBehaviour
{
	public enum State { Follow, Orbit, Static }

	public State state = State.Follow;
	public Camera cam;
	public float distance = 8f;
	public float height = 4f;
	public float lookAtHeight = 1f;
	public float followDamping = 5f;
	public float OrbitSpeed = 20f;

	private float _yaw;

	// the point on the car the camera looks at
	public Vector3 targetPosition { get; private set; }

	private void Start()
	{
		if (cam == null) cam = Camera.main;
		SetCameraBehindCar();
	}

	public void SetCameraBehindCar()
	{
		_yaw = transform.eulerAngles.y;
		place();
	}

	private void LateUpdate()
	{
		switch (state)
		{
			case State.Follow:
				_yaw = Mathf.LerpAngle(_yaw, transform.eulerAngles.y, Mathf.Clamp01(Time.deltaTime * followDamping));
				break;
			case State.Orbit:
				_yaw += OrbitSpeed * Time.deltaTime;
				break;
		}
		place();
	}

	private void place()
	{
		targetPosition = transform.position + Vector3.up * lookAtHeight;
		if (cam == null) return;

		Vector3 position = targetPosition + Quaternion.Euler(0f, _yaw, 0f) * new Vector3(0f, height, -distance);
		cam.transform.position = position;
		cam.transform.rotation = Quaternion.LookRotation(targetPosition - position);
	}
}
