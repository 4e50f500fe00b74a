/*
 * Rear axle wheel set whose init defers to WheelSet.
 */
using UnityEngine;

[System.Serializable]
public class RearWheels : WheelSet 
{
	public RearWheels() : base()
	{

	}

	public override void init(Car _car)
	{
		base.init (_car);
	}
	
	public override void update()
	{
	}
}
