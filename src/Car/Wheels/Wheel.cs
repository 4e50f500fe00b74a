/*
 * Holds per-wheel state and provides static RPM conversions.
 */
using UnityEngine;

[System.Serializable]
public class Wheel 
{
	public Transform transform;
	
	private float _angle;
	private float _rpm;
	private Vector3 _position;
	private Vector3 _startRotation;
	
	public void init ()
	{

	}

	public float angle 
	{
		get{ return _angle; } 
		set { _angle = value; }
	}
	
	public float rpm
	{
		get{ return _rpm; }
		set{ _rpm = value; }
	}

	public Vector3 position 
	{
		get { return _position; }
	}
	
	public void update()
	{
	}
	
	/// <summary>
	/// Revolutions per minute from velocity per second: 2 per second over a circumference of 2 is
	/// one turn per second, or 60 rpm.
	/// </summary>
	public static float VelocityToRPM(float _velocity, float _circumference)
	{
		return _velocity / _circumference * 60;
	}
	
	public static float RPMToVelocity(float _RPM, float _circumference)
	{
		return _RPM * _circumference / 60;
	}
}
