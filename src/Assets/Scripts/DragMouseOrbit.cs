/*
 * Orbits this transform around a target, turning drag input into angular velocities that decay
 * over time. LateUpdate adds velocity from the drag, applies it to the two rotation angles and
 * then calls updateRotation. updateRotation clamps the angles and places the transform on a sphere
 * of radius distance around target plus offset. The velocity properties let other code read or
 * inject spin directly.
 */
using UnityEngine;

#region Namespaces
#endregion

[AddComponentMenu("Camera-Control/Mouse drag Orbit with zoom")]
public class DragMouseOrbit : MGBaseClass
{
    public Transform target;
    public Vector3 offset = Vector3.zero;

    public float rotationYAxis = 0.0f;
    private float rotationXAxis = 0.0f;
    public float distance = 10.0f;

    private float velocityX = 0.0f;
    private float velocityY = 0.0f;
    public float xSpeed = 120.0f;
    public float ySpeed = 120.0f;

    public float yMinLimit = -20f;
    public float yMaxLimit = 80f;

    public float xMinLimit = -90f;
    public float xMaxLimit = 90f;

    public float smoothTime = 2f;

    public bool input = true;


    private Vector3 previewMousePosition = Vector3.zero;

    public float VelocityY
    {
        get
        {
           return velocityY; 
        }

        set
        {
            velocityY = value;
        }
    }

    public float VelocityX
    {
        get
        {
            return velocityX;
        }

        set
        {
            velocityX = value;
        }
    }

    #region MonoBehaviour Methods
    // Use this for initialization
    private void Start()
    {
        Vector3 angles = transform.eulerAngles;
        // Only pitch is taken from the current orientation, and rotationYAxis keeps its serialized
        // value.
        rotationXAxis = angles.x;

        if(m_rigidbody)
        {
            m_rigidbody.freezeRotation = true;
        }   
    }

    private void LateUpdate()
    {

	    if(target)
	    {	
		    RaycastHit hit;
            // Dragging is ignored while the pointer is over a UI object or the UI raycast hits
            // something.
            if(InputManager.getTap(0).move && input && UICamera.hoveredObject == null && !UICamera.Raycast(UICamera.lastTouchPosition, out hit))
			{
				// Only the direction of movement since the last frame is used, not its length, and
				// horizontal speed is also scaled by distance.
				Vector3 result = -(previewMousePosition - InputManager.getTap(0).position).normalized;	
				previewMousePosition = InputManager.getTap(0).position;
					velocityX += xSpeed * result.x * distance * Time.deltaTime;
					velocityY += ySpeed * result.y * Time.deltaTime;
			}
	   		
			rotationYAxis += velocityX;
			rotationXAxis -= velocityY;

			updateRotation();
			
			// This is exponential decay toward zero: with smoothTime 2 at 60 fps, each frame keeps
			// about 97% of the velocity.
			velocityX = Mathf.Lerp(velocityX, 0, Time.deltaTime * smoothTime);
			velocityY = Mathf.Lerp(velocityY, 0, Time.deltaTime * smoothTime);
    		}
    }

    public void updateRotation()
    {
	rotationXAxis = ClampAngle (rotationXAxis, yMinLimit, yMaxLimit);
	rotationYAxis = ClampAngle (rotationYAxis, xMinLimit, xMaxLimit);
	Quaternion rotation = Quaternion.Euler (rotationXAxis, rotationYAxis, 0);
	Quaternion _rotation = rotation;
	
	Vector3 negDistance = new Vector3 (0.0f, 0.0f, -distance);
	Vector3 position = _rotation * negDistance + (target.position + offset);

	transform.rotation = _rotation;
	transform.position = position;
    }

    /// <summary>
    /// Wraps the angle by 360 at most once before clamping, so 370 becomes 10 and is then clamped
    /// into [min, max].
    /// </summary>
    public static float ClampAngle(float angle, float min, float max)
    {
        if (angle < -360)
            angle += 360;
        if (angle > 360)
            angle -= 360;
        return Mathf.Clamp (angle, min, max);
    }
    #endregion
}
