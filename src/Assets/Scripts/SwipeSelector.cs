/*
 * Runs the garage car carousel. A flick or gamepad trigger release slides the shown car sideways
 * while the neighbouring car is activated and placed beside it. The dealer selection then advances
 * and the car eases back to the start point. AfterRedirect turns the carousel on only for some
 * pages, and while it is inactive the current car is pinned at the spawn point with a fixed
 * rotation. Static flags let other components request a move or mark arrow clicks, and
 * SetAreaLights toggles the car's child lights around each move.
 */
using UnityEngine;
using System.Collections;

public class SwipeSelector : MonoBehaviour {
	public static bool swiped = false;
	public static bool active = false;
	public bool fixedRotationEnabled = false;
	public static bool nextSelectionButtonLeft;
	public static bool nextSelectionButtonRight;
	public static bool arrowButtonClicked;
	private Car currentCar;
	private Vector3 startPosition, wantedPosition;
	private float lerpTo;
	public float swipeAcceleration = 0.7f;
	public float deAcceleration = 1.0f;
	public float rotationSpeed = 0.5f;
	public Vector3 fixedRotation = new Vector3(0, -145, 0);
	public float fixedRotationSpeed = 10.0f;

	/// <summary>
	/// Holds last frame's trigger axis values; starting at -1 keeps the first frame from counting
	/// as a release.
	/// </summary>
	private float previousL2AxisUp = -1;
	private float previousR2AxisUp = -1;

	// The singleton of this class
	public static SwipeSelector Singleton { get; private set; }
	// Use this for initialization
	void Start () {
		// Initializes singleton
		if(Singleton == null)
			Singleton = this;

		startPosition = CarGarageSpawnPoint.Singleton.targetPosition;
		wantedPosition = startPosition;
	}
	
	private void OnEnable()
	{
		Events.instance.AddListener<AfterRedirectEvent>(AfterRedirect);

	}
	
	private void OnDisable()
	{
		Events.instance.RemoveListener<AfterRedirectEvent>(AfterRedirect);
	}

	void AfterRedirect(AfterRedirectEvent e)
	{
		if(e.page=="main" || e.page=="upgrade" || e.page=="dealer")
			StartCoroutine(SetAreaLights(true, 0.0f));
		
		if(e.page=="main" || e.page=="car_skins")
			active = false;
		else 
			active = true;
	}


	
	// Update is called once per frame
	void LateUpdate () {
		currentCar = GameManager.Player.car;
		
		if(!active)
		{
			if(currentCar != null)
			{
				currentCar.transform.position = startPosition;
				currentCar.transform.rotation = Quaternion.Euler(fixedRotation);
			}
			return;
		}

		// A trigger counts as released on its button-up event, or when its axis drops from above
		// 0.5 to below 0.4. L2 requests the right move and R2 the left.
		if(InputManager.gamepad.L2Up || previousL2AxisUp > .5f && InputManager.gamepad.L2AsAxis < .4f)
		{
			nextSelectionButtonRight = true;
		}

		if(InputManager.gamepad.R2Up  || previousR2AxisUp > .5f && InputManager.gamepad.R2AsAxis < .4f)
		{

			nextSelectionButtonLeft = true;
		}

		previousL2AxisUp = InputManager.gamepad.L2AsAxis;
		previousR2AxisUp = InputManager.gamepad.R2AsAxis;

		if(currentCar != null && fixedRotationEnabled)
		{
			currentCar.transform.rotation = Quaternion.Lerp(currentCar.transform.rotation, Quaternion.Euler(fixedRotation), Time.deltaTime * fixedRotationSpeed);
		}

		// A flick qualifies when the press lasted under 0.4 s with flick length above 100 and no
		// swipe in progress; button requests skip these checks.
		if((InputManager.getTap(0).downTime > 0 && InputManager.getTap(0).downTime < 0.4f && InputManager.getTap(0).flick.length > 100 && !swiped) || (nextSelectionButtonLeft || nextSelectionButtonRight))
		{
			if(InputManager.getTap(0).hits.Length > 0 && !arrowButtonClicked)
			{
				// Any hit not tagged ModalMask ends this LateUpdate early, before the car is
				// moved.
				foreach(RaycastHit hit in InputManager.getTap(0).hits)
				{
					if(hit.collider.gameObject.tag != "ModalMask" && !arrowButtonClicked)
					{
						return;
					}
				}
			}

			arrowButtonClicked = false;

			if(InputManager.getTap(0).flick.left90 || nextSelectionButtonLeft)
			{
				swiped = true;
				nextSelectionButtonLeft  = false;
				SwipeIndicatorArrows.resetTimer = true;
				StartCoroutine(SetAreaLights(false, 0));
				// Takes the horizontal direction from the offset-shifted camera position to the
				// start point. Crossing it with up gives a sideways unit vector, and the car is
				// sent 10 units along it.
				wantedPosition = startPosition - (Camera.main.transform.position - CarGarageSpawnPoint.Singleton.offset);
				wantedPosition.y = 0;
				wantedPosition = wantedPosition.normalized;
				wantedPosition = Vector3.Cross(wantedPosition, Vector3.up);
				wantedPosition = startPosition + wantedPosition * 10.0f;
				lerpTo = 1.0f;
			}
			else if(InputManager.getTap(0).flick.right90 || nextSelectionButtonRight)
			{
				swiped = true;
				nextSelectionButtonRight = false;
				SwipeIndicatorArrows.resetTimer = true;
				StartCoroutine(SetAreaLights(false, 0));
				wantedPosition = startPosition - (Camera.main.transform.position - CarGarageSpawnPoint.Singleton.offset);
				wantedPosition.y = 0;
				wantedPosition = wantedPosition.normalized;
				wantedPosition = Vector3.Cross(wantedPosition, Vector3.up);
				// Mirrors the left case to -10; lerpTo records the direction for the checks below.
				wantedPosition = startPosition + wantedPosition * -10.0f;
				lerpTo = -1.0f;
			}
		}

		// Holds the car's remaining distance to wantedPosition.
		float angle = Vector3.Distance(currentCar.transform.position, wantedPosition);

		// The lerp factor uses fixedDeltaTime, so it does not follow frame time: with a 0.02 s
		// step, each frame closes 14% of the gap.
		currentCar.transform.position = Vector3.Lerp(currentCar.transform.position, wantedPosition, Time.fixedDeltaTime * 7);

		if(lerpTo > 0 && angle > .1f)
		{
			StartCoroutine(SetAreaLights(false, 0));

			if(CarDealerManager.Singleton.nextCar.gameObject != currentCar.gameObject)
			{
				CarDealerManager.Singleton.nextCar.gameObject.SetActive(true);
				CarDealerManager.Singleton.nextCar.transform.position = currentCar.transform.position + -wantedPosition;
				CarDealerManager.Singleton.nextCar.transform.rotation = currentCar.transform.rotation;
			}
		}
		else if(lerpTo < 0 && angle > .1f)
		{
			StartCoroutine(SetAreaLights(false, 0));

			if(CarDealerManager.Singleton.previousCar.gameObject != currentCar.gameObject)
			{
				CarDealerManager.Singleton.previousCar.gameObject.SetActive(true);
				CarDealerManager.Singleton.previousCar.transform.position = currentCar.transform.position + -wantedPosition;
				CarDealerManager.Singleton.previousCar.transform.rotation = currentCar.transform.rotation;
			}
		}

		// Within 5 units the move is finished, and the dealer advances only when the neighbour is
		// a different car. Lights return after one second either way, and resetting lerpTo and
		// wantedPosition ends the move.
		if(lerpTo > 0 && angle <= 5)
		{
			if(CarDealerManager.Singleton.nextCar.gameObject != currentCar.gameObject)
			{
				CarDealerManager.Singleton.next();
				CarDealerManager.Singleton.updateSelectedCar();

				StartCoroutine(SetAreaLights(true, 1.0f));
			}
			else
			{
				StartCoroutine(SetAreaLights(true, 1.0f));
			}

			wantedPosition = startPosition;
			lerpTo = 0;
			swiped = false;
		}
		else if(lerpTo < 0 && angle <= 5)
		{
			if(CarDealerManager.Singleton.previousCar.gameObject != currentCar.gameObject)
			{
				CarDealerManager.Singleton.back();
				CarDealerManager.Singleton.updateSelectedCar();

				StartCoroutine(SetAreaLights(true, 1.0f));
			}
			else
			{
				StartCoroutine(SetAreaLights(true, 1.0f));
			}

			wantedPosition = startPosition;
			lerpTo = 0;
			swiped = false;
		}
	}

	public IEnumerator SetAreaLights(bool value, float delay)
	{
		// The car is looked up after the delay, so the lights switched belong to whichever car is
		// current then.
		yield return new WaitForSeconds(delay);

		Light[] lights = GameManager.Player.car.GetComponentsInChildren<Light>();

		foreach(Light light in lights)
		{
			light.enabled = value;
		}
	}

	 /// <summary>
	 /// Returns the signed angle from a1 to a2 about axis n; for example, a1 = right, a2 = forward,
	 /// n = up gives -90.
	 /// </summary>
	 public static float PosNegAngle(Vector3 a1, Vector3 a2, Vector3 n)
     {
         // angle in [0,180]
         float angle = Vector3.Angle(a1, a2);
         float sign = Mathf.Sign(Vector3.Dot(n, Vector3.Cross( a1,a2)));
         // angle in [-180,180]
         float signed_angle = angle * sign;
         return signed_angle;
     }
}
