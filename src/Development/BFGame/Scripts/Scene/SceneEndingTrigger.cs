/*
 * When the player enters before the timer runs out, a flag is set. If a chase spawn manager
 * exists, control is also taken away while the car keeps its velocity, the cruise camera turns
 * off, the timer pauses and armor is set to 100. Each LateUpdate after entry turns the car toward
 * this trigger's rotation, keeps it driving forward, and moves the main camera.
 */
using UnityEngine;

public class SceneEndingTrigger : MonoBehaviour {
	public Transform CameraPoint;
	public Transform lookAtPoint;
	public float lookAtDamping = 2;
	public float damping = 1;
	public float cameraRotationSpeed = 20;
	
	private bool isTriggerd;
	private Vector3 lookAtPosition;	
	void OnTriggerEnter(Collider other){
		if(other.gameObject.tag == "Player" && !TimerUI.Singleton.timeOut)
		{
			// The flag is set before the manager check, so the steering and camera work in
			// LateUpdate also runs when no chase spawn manager exists.
			isTriggerd = true;
			ChaseSpawnManager chaseSpawnManager = (ChaseSpawnManager)GameObject.FindObjectOfType(typeof(ChaseSpawnManager));
			if(chaseSpawnManager)
			{
				// Velocity is captured before controlOff and written back afterwards, so the car
				// keeps its speed across that call.
				Vector3 v = GameManager.Player.car.m_rigidbody.velocity;
				GameManager.Player.controlOff();
				GameManager.Player.car.m_rigidbody.velocity = v;
				GameManager.Player.car.GetComponent<CruiseCamera>().enabled = false;
				
				lookAtPosition = GameManager.Player.car.GetComponent<CruiseCamera>().targetPosition;
				if(TimerUI.Singleton) TimerUI.Singleton.pause = true;
				GameManager.Player.car.GetComponent<HealthController>().armorPercent = 100;
			}
		}			
	}
	void LateUpdate()
	{
		if(isTriggerd)
		{
			// At 60 fps the factor is about 0.083, so each frame closes roughly that share of the
			// remaining rotation.
			GameManager.Player.car.transform.rotation = Quaternion.Lerp(GameManager.Player.car.transform.rotation, transform.rotation, Time.deltaTime*5);
			
			// Without a joystick, the CB controller drives. With a joystick, the joystick is
			// disabled and full throttle with no brakes is set every frame.
			if(!GameManager.Player.joystickControl) CBController.Singleton.autoControl();
			else
			{
				Joystick.Singleton.enabled = false;
				GameManager.Player.car.vehicleController.motorInput = 1;
			    GameManager.Player.car.vehicleController.handbrakeInput = 0;
				GameManager.Player.car.vehicleController.brakeInput = 0;
	
			}
			
				calcCam();
		}
	}

	void calcCam()
	{
		// Before the level ends, the camera eases toward CameraPoint while facing lookAtPoint.
		// Afterwards it orbits lookAtPoint around world up at cameraRotationSpeed degrees per
		// second.
		if(!GameManager.levelEnding)
		{
			lookAtPosition = Vector3.Lerp(lookAtPosition, lookAtPoint.position, Time.deltaTime*lookAtDamping);
			Camera.main.transform.LookAt(lookAtPoint);
			Camera.main.transform.position = Vector3.Lerp(Camera.main.transform.position, CameraPoint.position, Time.deltaTime*damping);
		}
		else
		{
			Camera.main.transform.RotateAround(lookAtPoint.position, Vector3.up, Time.deltaTime*cameraRotationSpeed);
		}
	}
	
}
