/*
 * Sets got to true the first time OnFinishEvent runs and keeps it true afterward; the other fields
 * are plain values serialized by the Inspector.
 */
using UnityEngine;

public class BestShiftsCalculator : MonoBehaviour {
	public Race race;
	public bool got;

	public int gearIndex;

	public float currentTachometrValue;
	public float currentRPM;
	public float currentTorgue;
	public float nextTorgue;
	public float[] values = new float[8];
	private void Start () {

	}

	private void Calculate ()
	{

	}

	private void OnDriveEvent()
	{

	}

	private void OnFinishEvent()
	{
		if (!got) {
			got = true;
		}
	}
}
