/*
 * Each serialized entry drives one car part on a HingeJoint through a health-driven damage
 * sequence. init sets the starting angle limits and a weak spring. After that, update must be
 * called every frame with the current health value. The part moves through Default, Active,
 * FallOut and None, and only moves forward: first the limits loosen, then the joint is removed and
 * the part unparented, and finally its GameObject is destroyed after destroyDelay seconds.
 */
using UnityEngine;


[System.Serializable]
public class CarPartFeedback
{
	public enum State{
		Default,
		Active,
		FallOut,
		None
	};

	public HingeJoint joint;
	public float healthPercentActiveJoint = 0.3f;
	public float healthPercentFallOutJoint = 0.7f;
	public float startJointMinLimit;
	public float startJointMaxLimit;
	public float activeJointMinLimit;
	public float activeJointMaxLimit;
	public float destroyDelay = 1f;

	private State									_state;
	private GameObject								jointObject;
	
	private JointLimits jointLimits = new JointLimits();
	
	/// <summary>
	/// A null joint makes both init and update do nothing, so an entry with no joint assigned is
	/// inert. jointObject is cached here because the joint component itself is destroyed later, but
	/// its GameObject still has to be destroyed.
	/// </summary>
	public void init(){

		if(joint == null) return;

		jointLimits.min = startJointMinLimit;
		jointLimits.max = startJointMaxLimit;

		jointLimits.bounciness = 0.2f;
		jointLimits.bounceMinVelocity = 0.2f;
		jointLimits.contactDistance = 1f;
		
		joint.useLimits = true;
		joint.useSpring = true;

		JointSpring raise = new JointSpring();
		raise.spring = 1;
		joint.spring = raise;
		
		joint.limits = jointLimits;

		jointObject = joint.gameObject;

	}	
	 
	/// <summary>
	/// percent is compared directly against the two thresholds, so it must use the same scale as
	/// they do.
	/// </summary>
	public void update(float percent){
		
		if(joint == null) return;

		switch(_state){

		case State.Default:

			if(percent < healthPercentActiveJoint){

				jointLimits.min = activeJointMinLimit;
				jointLimits.max = activeJointMaxLimit;
				joint.limits = jointLimits;
				_state = State.Active;
			}
			break;

		case State.Active:

			// Active is only reached once percent is below healthPercentActiveJoint. With the
			// defaults 0.3 and 0.7, the very next update therefore sees percent below 0.7 and the
			// part falls out, unless health has risen back above 0.7.
			if(percent < healthPercentFallOutJoint){

				joint.transform.parent = null;
				Object.Destroy(joint);
				_state = State.FallOut;
			}
			break;

		case State.FallOut:
			// destroyDelay is consumed in place and never restored. It only counts down on frames
			// where update is actually called.
			destroyDelay -= Time.deltaTime;
			if(destroyDelay < 0){
				
				Object.Destroy (jointObject);
				_state = State.None;
			}
			break;

		case State.None:
			break;

		}
	}
}
