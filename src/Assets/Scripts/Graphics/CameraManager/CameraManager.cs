/*
 * Drives the main camera's field of view and computes a shake offset each frame. CameraManager
 * registers itself as Singleton, and its Update runs the shake first and then the zoom. A zoom
 * plays an AnimationCurve from StartFieldOfView to a target field of view. While no zoom plays,
 * and outside the main scene, the field of view widens slightly with the player's car speed, eased
 * toward its target each frame. CameraShake computes shakePosition and shakeRotation and leaves
 * applying them to whoever reads those fields.
 */
using UnityEngine;
using System.Collections.Generic;

public class CameraManager : MonoBehaviour {
    public static CameraManager Singleton {
        get ;
        private set;
    }
	public CameraShake shake = new CameraShake();
	public float startFieldOfView = 27;
	public CameraZoom zoom = new CameraZoom();
	
	[System.Serializable]
	public class CameraZoom{
		/// <summary>
		/// Field of view at the start of the current zoom; play sets it to StartFieldOfView.
		/// </summary>
		float _fromFieldOfView;
		/// <summary>
		/// Speed-based widening kept between frames; a zoom adds it on top of its curve, so a zoom
		/// starts from the last speed offset.
		/// </summary>
		[HideInInspector]
		public float fieldOfViewOffset;
		public List<Zoom> zooms = new List<Zoom>();
		/// <summary>
		/// -1 means no zoom is playing.
		/// </summary>
		int _currentIndex = -1;
		
		public void play(int _index){
			if(_currentIndex == _index && zooms.Count < _index)
				return;
			
			_currentIndex = _index;
			zooms[_currentIndex].setPosition(0);
			_fromFieldOfView = CameraManager.StartFieldOfView;
		}

        Zoom currentZoom
        {
			get {
			    return zooms[_currentIndex];
            }
		}
		
		public void update(){
			if(_currentIndex != -1 && _currentIndex < zooms.Count){
				currentZoom.calc();
				if(Camera.main != null)
                {
					// Example: from 27, to 20 and a curve value of 0.5, the lerp gives 23.5, and
					// the speed offset is added to that.
					Camera.main.fieldOfView = fieldOfViewOffset + Mathf.Lerp(_fromFieldOfView, currentZoom.toFieldOfView, currentZoom.value);
                }
				if(currentZoom.isDone){
					// Ending the zoom hands control back to the speed-based branch on the next
					// frame.
					_currentIndex = -1;
				}
            }
			else{
			    if(LevelManager.Singleton.mainScene!=Application.loadedLevelName && Camera.main != null && GameManager.Player != null && GameManager.Player.car != null)
                {
			        // Speed is clamped to 0–10 and passed to Calculator.Map with the ranges 0–10
			        // and 0–3. Lerping with Time.deltaTime*2 moves the offset part of the way each
			        // frame rather than jumping.
			        float v = GameManager.Player.car.m_rigidbody.velocity.magnitude;
			        v = Mathf.Clamp(v, 0, 10);
			        fieldOfViewOffset = Mathf.Lerp(fieldOfViewOffset,Calculator.Map(v, 0, 10, 0, 3),Time.deltaTime*2);
                    if(Camera.main != null)
			        Camera.main.fieldOfView= fieldOfViewOffset  + CameraManager.StartFieldOfView;
                }
            }
		}
		
		
		[System.Serializable]
		public class Zoom{
			public AnimationCurve curve;
			public float speed = 1;
			public float toFieldOfView;
			float position;
			
			public float value{
				get{return curve.Evaluate(position);}
			}
			
			public void setPosition(float _position){
				position = _position;
			}
			
			public void calc(){
				// Advances by speed times GameManager.Pause.realDeltaTime, clamped to 0..1; with
				// speed 2, the zoom finishes after 0.5 of accumulated time.
				position += speed * GameManager.Pause.realDeltaTime;
				position = Mathf.Clamp(position,0,1);
			}

		    public bool isDone
		    {
		        // Exact equality works because the clamp pins position to 1 once it overshoots.
		        get { return position == 1; }
		    }
		}
	}
    
    public static CameraZoom Zoom
    {
		get{
			// Unlike Shake, this reads Singleton without a null check, so a CameraManager must
			// have run Awake first.
			return Singleton.zoom;
		}
	}
	
	public static CameraShake Shake{
		get{ return (Singleton) ? Singleton.shake : null;}
	}

    public static Camera MainCamera
    {
        get { return Camera.main; }
    }

    public static float StartFieldOfView
    {
        get
        {
            if (Singleton == null)
            {
                // Fallback when no CameraManager exists; the inspector default is 27.
                return 28;
            }
            return Singleton.startFieldOfView;
        }
    }

    void Awake()
    {
        Singleton = this;
    }

	private void Update () {
		shake.update();
		zoom.update();

		if(Input.GetKeyUp(KeyCode.Z)){
			// The Z key replays the first configured zoom.
			zoom.play(0);
		}
	}

    public void switchCameraView()
    {
    }
}


[System.Serializable]
public class CameraShake{
	/// <summary>
	/// True from doShake until the update after intensity runs out; doShake calls are ignored
	/// meanwhile.
	/// </summary>
	private bool shaking;

	public float shakeIntensity = .003f;
	private float _shakeIntensity = 0f;
	public float shakeDelay = .01f;
	private float _shakeDelay = 0f;
	
	[HideInInspector]
	public Vector3 shakePosition = Vector3.zero;
	[HideInInspector]
	public Quaternion shakeRotation = Quaternion.identity;
	private Vector3 originalPos = Vector3.zero;
	private Quaternion originalRot = Quaternion.identity;
	
	public void update(){
		if(_shakeIntensity > 0){
			shakePosition = originalPos + Random.insideUnitSphere * _shakeIntensity*Time.deltaTime;
			shakeRotation = new Quaternion(
				originalRot.x + Random.Range(-_shakeIntensity,_shakeIntensity),
				originalRot.y + Random.Range(-_shakeIntensity,_shakeIntensity),
				originalRot.z + Random.Range(-_shakeIntensity,_shakeIntensity),
				 originalRot.w + Random.Range(-_shakeIntensity,_shakeIntensity));
			
			// Intensity decays linearly, so the defaults of 0.003 and 0.01 per second make a shake
			// last 0.3 seconds.
			_shakeIntensity -= _shakeDelay*Time.deltaTime;
		}
		else if(shaking){
			shaking = false;
		}
	}
	public void doShake(){
		if(!shaking){
			_shakeIntensity = shakeIntensity;
			_shakeDelay = shakeDelay;
			shaking = true;
		}
	}
	
	public void doShake(float _shakeIntensity,float _shakeDelay){
		if(!shaking){
			this._shakeIntensity = _shakeIntensity;
			this._shakeDelay = _shakeDelay;
			shaking = true;
		}
	}
}
