/*
 * Gives an object a breathing effect by oscillating its x and z scale around the scale it had at
 * Start, and stops updating while no camera sees it.
 */
using UnityEngine;

public class Scalling : MonoBehaviour {

	public float magnitude = 0.0025f;
	public float interval = 5;
	
	private Vector3 initialScale;
	// Use this for initialization
	void Start () {
		initialScale = transform.localScale;
	}
	// Update is called once per frame
	void Update () {	
		// The offset is cos(time × interval) × magnitude × timeScale, so with interval 5 the
		// period is about 1.26 s, and a timeScale of 0 holds the start scale.
		transform.localScale = initialScale + new Vector3(Mathf.Cos(Time.time * interval) * (magnitude * Time.timeScale),0,Mathf.Cos(Time.time * interval) * (magnitude * Time.timeScale));
	}
	
	void OnBecameInvisible ()
	{
		enabled = false;
	}
	
	void OnBecameVisible ()
	{
		enabled = true;
	}
}
