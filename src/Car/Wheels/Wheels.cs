/*
 * Tire geometry and drive layout for a car; converts between wheel RPM and velocity through the
 * tire circumference.
 */
using UnityEngine;

[System.Serializable]
public class Wheels 
{
	public WheelDrive drive;
	
	public FrontWheels frontWheels;
	public RearWheels rearWheels;
	
	public float bandWidth = 225f;
	public float ratio = 40;
	public float rimDiameter = 18;
	
	public Wheels()
	{

	}

	public float tireDiameterInch
	{
		get{ return Calculator.TireDiameterInch (bandWidth, ratio, rimDiameter);}
	}

	public float tireDiameterInMeters
	{
		get{ return Calculator.InchToMeter (tireDiameterInch);}
	}
	
	public float tireRadiusInMeters
	{
		get{ return tireDiameterInMeters / 2f;}
	}

	public float tireRadiusInch
	{
		get{ return tireDiameterInch / 2f;}
	}

	/// <summary>
	/// Circumference in metres from the tire size that Calculator derives, so getRPM and
	/// getVelocity work with metres.
	/// </summary>
	public float circumference
	{
		get{ return 2 * Mathf.PI * tireRadiusInMeters; }
	}

	public enum WheelDrive
	{
		Front,
		Rear,
		Both
	}

	public float getRPM(float _velocity)
	{
		return Wheel.VelocityToRPM (_velocity, circumference);
	}

	public float getVelocity(float _RPM)
	{
		return Wheel.RPMToVelocity (_RPM, circumference);
	}

	/// <summary>
	/// Passes the car to both axles, so both must be assigned before this is called.
	/// </summary>
	public void init(Car _car)
	{
		frontWheels.init (_car);
		rearWheels.init (_car);
	}

	public void update()
	{

	}

	private Vector3 getAveragePosition()
	{
		return (frontWheels.position + rearWheels.position) / 2f;
	}	
	
	private Quaternion getRotation()
	{
		return Quaternion.identity;
	}
}
