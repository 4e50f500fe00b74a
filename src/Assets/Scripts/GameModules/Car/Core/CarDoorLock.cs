/*
 * Controls a hinged car door. Locked mode clamps the HingeJoint to the locked limits, unlocked
 * mode to the unlocked range, and comeOff detaches the door as a loose breakable object.
 */
using UnityEngine;

public class CarDoorLock : MGBaseClass
{
	private HingeJoint joint;
	public float lockedLimitMin = 0;
	public float lockedLimitMax = 0;
	public float unlockedLimitMin;
	public float unlockedLimitMax = 80f;
	/// <summary>
	/// Doors start locked, and Awake applies the matching limits because setState ignores a value
	/// that does not change.
	/// </summary>
	private bool state = true;

	void Awake ()
	{
		joint = GetComponent<HingeJoint> ();

		JointLimits jointLimits = GetComponent<HingeJoint> ().limits;
		jointLimits.min = (!state ? unlockedLimitMin : lockedLimitMin);
		jointLimits.max = (!state ? unlockedLimitMax : lockedLimitMax);
		GetComponent<HingeJoint> ().limits = jointLimits;
	}

	public bool State {
		get{
			return state;
		}
	}

	/// <summary>
	/// Rewrites limits only when the state changes. The limits struct is copied, edited and
	/// assigned back because JointLimits is a value type.
	/// </summary>
	public void setState (bool value)
	{
		if (state == value)
			return;

		state = value;

		JointLimits jointLimits = GetComponent<HingeJoint> ().limits;
		jointLimits.min = (!state ? unlockedLimitMin : lockedLimitMin);
		jointLimits.max = (!state ? unlockedLimitMax : lockedLimitMax);
		GetComponent<HingeJoint> ().limits = jointLimits;		
	}

	/// <summary>
	/// Runs once: it disables itself at the end and returns early while disabled. It adds a
	/// collider, removes the joint and unparents the door before adding BreakableObject.
	/// </summary>
	public void comeOff ()
	{
		if (!enabled)
			return;

		gameObject.AddComponent<BoxCollider> ();

		GameObject.Destroy (joint);
		this.transform.parent = null;

		BreakableObject breakable = gameObject.AddComponent<BreakableObject> ();
		breakable.sleepByStart = false;
		breakable.canEarnXP = false;
		enabled = false;
	}

	/// <summary>
	/// Also disables the component, so a later comeOff does nothing.
	/// </summary>
	public void removeJoint ()
	{
		GameObject.Destroy (joint);
		GameObject.Destroy (m_rigidbody);
		enabled = false;
	}
}
