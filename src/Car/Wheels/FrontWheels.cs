/*
 * Front axle wheel set that only adds a steerAngle field.
 */
using UnityEngine;

[System.Serializable]
public class FrontWheels : WheelSet 
{
	public float steerAngle;

	public override void init(Car _car)
	{
		base.init (_car);
	}
	
	public override void update()
	{
	}
}
