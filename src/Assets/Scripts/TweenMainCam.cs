/*
 * Flies a secondary camera along the iTween path "MainCameraPath" while the main camera, the car's
 * controller and tagged tracking UI are switched off. Activate starts the sequence, and LateUpdate
 * keeps this camera aimed at the "Camera Target" object during the flight. OnComplete runs through
 * iTween's oncomplete callback: it re-enables everything, deactivates this object and raises the
 * completion and health-bar events.
 */
using UnityEngine;

public class TweenMainCam : MonoBehaviour {
	private GameObject[] hideableUIobjects;
	private GameObject target;
	private iTween tween;
	private Camera cam, main;
	private CBController control;
	public bool lookAtPlayer = true;
	public float time = 5.0f;
	public iTween.EaseType easeType = iTween.EaseType.easeInOutSine;

	// The singleton of this class
	public static TweenMainCam Singleton { get; private set; }

	public void Activate()
	{
		main = Camera.main;
		main.gameObject.SetActive(false);
		cam = GetComponent<Camera>();

		if(FMODManager.Singleton != null)
		{
			FMODManager.Singleton.setTarget(cam.transform);
		}

		target = GameObject.Find("Camera Target");

		Vector3[] stuff = iTweenPath.GetPath("MainCameraPath");

		iTween.MoveTo(gameObject, iTween.Hash ("path", stuff, "time", time, "isLocal", false, "easeType", easeType, "movetopath", false, "oncomplete", "OnComplete"));

		// Gets the iTween component that MoveTo added; LateUpdate does nothing until this is set
		// by Activate.
		tween = GetComponent<iTween>();

		control = GameManager.Player.car.GetComponent<CBController>();
		control.enabled = false;

		hideableUIobjects = GameObject.FindGameObjectsWithTag("TrackingTargetParent");

		for(int i = 0; i < hideableUIobjects.Length; i++)
		{
			hideableUIobjects[i].SetActive(false);
		}

		Events.instance.Raise(new ShowHideHealthBarEvent(false));
	}

	// Use this for initialization
	void Start () {
		// Initializes singleton
		if(Singleton == null)
			Singleton = this;
	}
	
	// Update is called once per frame
	void LateUpdate () {
		if(tween == null)
			return;

		if(lookAtPlayer)
			cam.transform.rotation = Quaternion.LookRotation(target.transform.position - transform.position);
	}

	private void OnComplete()
	{
		control.enabled = true;
		GameManager.Player.car.GetComponent<CruiseCamera>().enabled = true;
		CameraManager.Singleton.zoom.fieldOfViewOffset = 3.0f;
		// With the offset at 3, the main camera's field of view becomes StartFieldOfView plus 3.
		main.fieldOfView = CameraManager.Singleton.zoom.fieldOfViewOffset + CameraManager.StartFieldOfView;

		main.gameObject.SetActive(true);
		gameObject.SetActive(false);

		for(int i = 0; i < hideableUIobjects.Length; i++)
		{
			hideableUIobjects[i].SetActive(true);
		}

		Events.instance.Raise(new TweenMainCamCompleteEvent());

		if(FMODManager.Singleton != null)
		{
			FMODManager.Singleton.setTarget(main.transform);
		}

		Events.instance.Raise(new ShowHideHealthBarEvent(true));
	}
}
