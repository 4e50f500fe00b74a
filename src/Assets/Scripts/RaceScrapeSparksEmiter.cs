/*
 * Switches a car's spark emission on only while the car is more than startEmitDistance from where
 * it started and distBetweenCars is below startEmitDistanceBetweenCars. In every other frame the
 * emission is switched off.
 */
using UnityEngine;

public class RaceScrapeSparksEmiter : MonoBehaviour {

	public ParticleSystem sparks;
	
	public float startEmitDistance = 300f;
	public float startEmitDistanceBetweenCars = 10f;
	
	private Car _car;
	private Vector3 _carStartPosition = Vector3.zero;
	// Use this for initialization
	void Start () {
		_car = transform.GetComponent<Car>();
		sparks.enableEmission = false;
		// The start position is captured once, so carDistance measures straight-line displacement
		// from spawn, not distance driven.
		_carStartPosition = _car.transform.position;
	}
	
	// Update is called once per frame
	void Update () {
		if(carDistance > startEmitDistance)
		{
			if(distBetweenCars < startEmitDistanceBetweenCars)
				sparks.enableEmission = true;
			else 
				sparks.enableEmission = false;
		}
		else 
			sparks.enableEmission = false;
	}
	
	private float carDistance
	{
		get{
			return Vector3.Distance(_carStartPosition, _car.transform.position);
		}
	}
	
	private float distBetweenCars
	{
		get{
			return float.PositiveInfinity;
		}
	}
}
