using UnityEngine;

// The drag race rev counter: its needle follows the engine revs of the player's car (FMODCarAudioController,
// minRPM..maxRPM) and positionInPercent (0..1) is what DragRaceUI judges starts and shifts by. While
// LimitAngleDecrease is set the needle does not fall back.
public class Tachometer : MonoBehaviour
{
	public static float positionInPercent;
	public static bool LimitAngleDecrease;

	public Transform needle;
	public float minAngle = 120f;
	public float maxAngle = -120f;
	public float needleSpeed = 4f;

	private FMODCarAudioController _engine;

	private void OnEnable()
	{
		positionInPercent = 0f;
	}

	private void Update()
	{
		if (_engine == null && GameManager.Player != null && GameManager.Player.car != null)
			_engine = GameManager.Player.car.GetComponent<FMODCarAudioController>();

		float target = _engine != null ? Mathf.InverseLerp(_engine.minRPM, _engine.maxRPM, _engine.rpm) : 0f;
		if (LimitAngleDecrease) target = Mathf.Max(target, positionInPercent);

		positionInPercent = Mathf.MoveTowards(positionInPercent, target, needleSpeed * Time.deltaTime);
		if (needle != null) needle.localEulerAngles = new Vector3(0f, 0f, Mathf.Lerp(minAngle, maxAngle, positionInPercent));
	}
}
