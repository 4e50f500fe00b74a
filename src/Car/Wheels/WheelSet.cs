/*
 * A left and right wheel pair that shares a car reference and a position.
 */
using UnityEngine;

[System.Serializable]
public class WheelSet 
{
	public Wheel left;
	public Wheel right;

	protected Car _car;

	private Vector3 _position = Vector3.zero;

	public Vector3 position
	{
		get{ return _position; }
		set{ _position = value; }
	}

	/// <summary>
	/// Both wheels must be assigned before init runs.
	/// </summary>
	public virtual void init(Car _car)
	{
		this._car = _car;
		left.init ();
		right.init ();
	}

	public virtual void update()
	{
		left.update ();
		right.update ();
	}

	public void setRPM(float _rpm)
	{
		left.rpm = _rpm;
		right.rpm = _rpm;
	}

}
