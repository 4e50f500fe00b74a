using UnityEngine;

// The HUD radar of the escape chases: points its needle from the player's car towards the target car
// (relative to the car's heading) and shows the distance to it.
public class Radar : MonoBehaviour
{
	public Transform needle;
	public UILabel distanceLabel;
	public string distanceFormat = "{0}m";
	public Transform target;

	public bool isActive
	{
		get { return gameObject.activeSelf; }
		set { gameObject.SetActive(value); }
	}

	private void Update()
	{
		if (target == null || GameManager.Player == null || GameManager.Player.car == null) return;

		Transform car = GameManager.Player.car.transform;
		Vector3 direction = target.position - car.position;
		direction.y = 0f;

		Vector3 forward = car.forward;
		forward.y = 0f;
		float angle = Vector3.Angle(forward, direction) * Mathf.Sign(Vector3.Dot(car.right, direction));

		if (needle != null) needle.localEulerAngles = new Vector3(0f, 0f, -angle);
		if (distanceLabel != null) distanceLabel.text = string.Format(distanceFormat, Mathf.RoundToInt(direction.magnitude));
	}
}
