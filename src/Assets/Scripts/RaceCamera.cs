/*
 * Drives the main camera during a race through a list of selectable views, each holding a cruise
 * mode that trails the player's car. The currentView getter initialises a view when the index
 * changes and carries over the previous view's distance. LateUpdate runs that view and moves state
 * from SmoothDamp to StopDamp once the camera settles, then shows the race GUI. In cruise mode
 * CruiseView eases a helper "Camera Target" object after the car and places the camera relative to
 * it. Otherwise View eases the camera to fixed angles around this transform.
 */
using UnityEngine;

public class RaceCamera : MonoBehaviour {
	public bool viewEnabled = true;

	/// <summary>
	/// Starts at -1 so that the first read of currentView initialises the view and skips the
	/// distance copy.
	/// </summary>
	private int previewViewIndex = -1;

	public State state;
	public int currentViewIndex;
	public bool cruiseMode = false;

	public enum State
	{
		SmoothDamp,
		StopDamp,
		Static
	}

	public View[] views;
	private Transform _cameraTransform;
	private Transform _target;

	public Transform target
	{
		get
		{
			return _target;
		}
	}

	public View currentView
	{
		get
		{
			// The getter has side effects: reading it after currentViewIndex changes re-runs init,
			// which resets the new view's angles from the camera.
			if(previewViewIndex != currentViewIndex)
			{
				views[currentViewIndex].init(this);
				if(previewViewIndex >= 0)
					views[currentViewIndex].distance = views[previewViewIndex].distance;
			}

			previewViewIndex = currentViewIndex;
			return views[currentViewIndex];
		}
	}
	
	// Use this for initialization
	void Start () {
		init();
	}

	public void init()
	{
		cruiseMode = true;
		if(_target == null )
			_target = new GameObject("Camera Target").transform;

		state = State.SmoothDamp;
	}
	
	// Update is called once per frame
	void LateUpdate () {

		if(!viewEnabled)
			return;

		currentView.lateUpdate();	

		// Rounding to tenths treats any ratio from 0.95 to 1.05 as settled. For example,
		// rotationXAxis 43 with xAngle 45 gives 0.956, which rounds from 9.56 to 10.
		if(Mathf.Round(currentView.lerpXPercent * 10) == 10 && Mathf.Round(currentView.lerpYPercent * 10) == 10 && state == State.SmoothDamp && !cruiseMode)
		{
			state = State.StopDamp;
			GUIDisplayController.RaceGuisDisplay(true);
		}
		else if(currentView.cruiseView.angle < 1 && state == State.SmoothDamp)
		{
			state = State.StopDamp;
			GUIDisplayController.RaceGuisDisplay(true);
		}
	}

	[System.Serializable]
	public class View{
		private float rotationYAxis = 0.0f;
		private float rotationXAxis = 0.0f;
		private float velocityX = 0.0f;
		private float velocityY = 0.0f;

		private Camera _camera;
		private Transform _target;
		private RaceCamera _raceCamera;

		public CruiseView cruiseView;
		
		public  float fieldOfView = 50.0f;
		
		public float xAngle = 45.0f;
		public float yAngle = 45.0f;
		
		public float distance = 5.0f;
		public float distanceMin = .5f;
		public float distanceMax = 15f;
		
		public float xSpeed = 120.0f;
		public float ySpeed = 120.0f;
		
		public float yMinLimit = -20f;
		public float yMaxLimit = 80f;
		
		public float smoothTime = 2f;


		public float lerpXPercent
		{
			get
			{
				return rotationXAxis / xAngle;
			}
		}

		public float lerpYPercent
		{
			get
			{
				return rotationYAxis / yAngle;
			}
		}
		
		public void init(RaceCamera _raceCamera)
		{
			_camera = Camera.main;
			this._raceCamera = _raceCamera;
			_target = _raceCamera.transform;
			
			Vector3 angles = _camera.transform.eulerAngles;
			rotationYAxis = angles.y;
			rotationXAxis = angles.x;

			cruiseView.init(_raceCamera.target);
		}
		
		public void lateUpdate()
		{
			if(_raceCamera.cruiseMode)
				cruiseView.lateUpdate();
			else if(_target)
			{	
				_camera.fieldOfView = fieldOfView;

				// Eases yaw and pitch toward yAngle and xAngle, at rates set by ySpeed and xSpeed.
				rotationYAxis = Mathf.Lerp (rotationYAxis, yAngle, Time.deltaTime * ySpeed);
				rotationXAxis = Mathf.Lerp (rotationXAxis, xAngle, Time.deltaTime * xSpeed);

				rotationXAxis = ClampAngle (rotationXAxis, yMinLimit, yMaxLimit);
				
				Quaternion rotation = Quaternion.Euler (rotationXAxis, rotationYAxis, 0);
				Quaternion _rotation = rotation;
				
				distance = Mathf.Clamp (distance, distanceMin, distanceMax);
				
				RaycastHit hit;
				// If geometry lies between this transform and the camera, distance shrinks by the
				// hit distance. The reduced value persists and is only re-clamped on the next
				// frame.
				if (Physics.Linecast (_target.position, _camera.transform.position, out hit)) 
				{
					distance -= hit.distance;
				}
				
				Vector3 negDistance = new Vector3 (0.0f, 0.0f, -distance);
				Vector3 position = _rotation * negDistance + _target.position;
				
				// Shake from CameraManager is added after the position is computed, so it does not
				// feed back into the orbit.
				_rotation.eulerAngles = _rotation.eulerAngles + CameraManager.Shake.shakeRotation.eulerAngles;
				_camera.transform.rotation = _rotation;
				_camera.transform.position = position + CameraManager.Shake.shakePosition;
				
				velocityX = Mathf.Lerp(velocityX, 0, Time.deltaTime * smoothTime);
				velocityY = Mathf.Lerp(velocityY, 0, Time.deltaTime * smoothTime);
			}
		}
		
		public float ClampAngle(float angle, float min, float max)
		{
			if (angle < -360)
				angle += 360;
			if (angle > 360)
				angle -= 360;
			return Mathf.Clamp (angle, min, max);
		}
	}


	//  end View


	[System.Serializable]
	public class CruiseView
	{
		private Transform _cameraTransform;
		private Transform _target;

		private Rigidbody _carRigidbody;
		private Transform _carTransform;

		public float fieldOfView = 24f;

		public Vector3 targetOffset = new Vector3(0, 8, 0);
		public Vector3 cameraDirection = new Vector3(0, 0.55f, -0.5f);

		public float distance = 51f;
		public float minDistance = 51.0f;
		public float maxDistance = 56.0f;

		public float damping = 2.0f;
		public float zoomDamping = 2.0f;
		public float rotationalDamping = 1.0f;

		public void init(Transform _target)
		{
			this._target = _target;
			_cameraTransform = Camera.main.transform;
			Camera.main.fieldOfView = fieldOfView;
			_carRigidbody = GameManager.Player.car.m_rigidbody;
			_carTransform = _carRigidbody.transform;

		}

		public void lateUpdate()
		{
			updateCameraTarget();
			_cameraTransform.position = cameraPositon;
			_cameraTransform.LookAt(targetPosition);
		}

		private void updateCameraTarget()
		{
			_target.position = _carTransform.TransformPoint(targetOffset);

			// Eases distance toward minDistance each frame.
			distance = Mathf.Lerp(distance, minDistance, zoomDamping * Time.deltaTime);

				// The target's rotation trails the car's at a rate set by rotationalDamping, and
				// angle measures the remaining gap.
				_target.rotation = Quaternion.Lerp(_target.rotation, Quaternion.Euler(_carTransform.eulerAngles.x, _carTransform.eulerAngles.y, _carTransform.eulerAngles.z), rotationalDamping * Time.deltaTime);
		}

		public float angle
		{
			get
			{
				return Quaternion.Angle(_target.rotation, Quaternion.Euler(_carTransform.eulerAngles.x, _carTransform.eulerAngles.y, _carTransform.eulerAngles.z));
			}
		}

		private Vector3 cameraPositon
		{
			get
			{
				// Places the camera along normalised cameraDirection times distance in the
				// target's local space, so it follows the target's rotation. For example, (0,
				// 0.55, -0.5) at distance 51 gives about (0, 37.7, -34.3).
				Vector3 result = _target.TransformPoint(cameraDirection.normalized * distance);
				return result;
			}
		}

		private Vector3 targetPosition
		{
			get
			{
				return _target.position;
			}
		}
	}
}
