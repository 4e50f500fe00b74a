/*
 * Base for camera views: it holds a target transform and the main camera's transform, and exposes
 * the target position through an overridable property.
 */
using UnityEngine;

public class CameraView : MonoBehaviour {
	protected Transform _cameraTransform;
	protected Transform _target;
	public Vector3 targetOffset = new Vector3(0, 0, 0);
	public Vector3 cameraDirection = new Vector3(0, 0, 0);
    public float distance = 10.0f;

    public virtual void init()
    {
		// Reuses an existing target; otherwise it creates an empty "Camera Target" object in the
		// scene.
		if(_target == null){
			_target = new GameObject("Camera Target").transform;
		}
		_cameraTransform = CameraManager.MainCamera.transform;
	}

    /// <summary>
    /// Reads _target, so init must have run first.
    /// </summary>
    public virtual Vector3 targetPosition
    {
        get { return _target.position; }
    }
}
