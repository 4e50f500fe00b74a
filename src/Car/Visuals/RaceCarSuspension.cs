/*
 * Leans and pitches a child body model each physics step to imitate suspension, driven by the
 * rigidbody's motion. The turn direction comes from comparing this step's transform with the
 * previous one, which is stored at the end of FixedUpdate. A new direction restarts a short lean
 * window, after which the body eases back to rest. Lean grows with speed, and pitch follows the
 * forward part of the velocity.
 */
using UnityEngine;

public class RaceCarSuspension : MGBaseClass {

    public Transform carBodyModel; //child object

    private Transform carTransform;
    private Quaternion previewRotation;
    private Vector3 previewRight;

    private float maxZAxis = 15f;
    private float maxYAxis = 2f;
    private float suspensionTime = 0.3f;
    private float dampingUp = 5f;
    private float dampingDown = 5f;
    private float xAxisAmplifier = -5;
    private float xAmplifier = 0.55f;

    private float currentSuspensionTime;
    private float dir;

    private void Start()
    {
        carTransform = this.transform;
        previewRotation = transform.rotation;
        previewRight = transform.right;
    }

    private Vector3 getVelocityDirection()
    {
        return carTransform.InverseTransformDirection(m_rigidbody.velocity.normalized);
    }

    private void LerpBack()
    {
        carBodyModel.localRotation = Quaternion.Lerp(carBodyModel.localRotation, Quaternion.Euler(new Vector3(5.5f, 0, 0)), dampingDown * Time.fixedDeltaTime);
        carBodyModel.localPosition = Vector3.Lerp(carBodyModel.localPosition, new Vector3(0, 0, 0), dampingDown * Time.fixedDeltaTime);
    }

    private void FixedUpdate()
    {
        // Below 1 unit per second nothing moves, and the stored previous rotation is not
        // refreshed.
        if(m_rigidbody.velocity.magnitude < 1f) return;
        // Speed 0–30 maps to 0–0.55, so 15 gives 0.275; higher speeds clamp to 0.55.
        xAmplifier = Calculator.Map(Mathf.Clamp(m_rigidbody.velocity.magnitude,0,30),0,30,0f,0.55f);
        Vector3 velocityDir = getVelocityDirection();

        // rotationDirection is positive when the forward axis has swung away from last step's
        // right axis. A turn also needs more than 2 degrees of rotation since the last step.
        if (rotationDirection > 0.02f && rotationAngle > 2f) //right
        {
            if (dir != 1)
            {
                currentSuspensionTime = 0;
                dir = 1;
            }
        }
        else if (rotationDirection < -0.02f && rotationAngle > 2f) //left
        {
            if (dir != -1)
            {
                currentSuspensionTime = 0;
                dir = -1;
            }
        }
        else if (currentSuspensionTime > suspensionTime) //straight
        {
            dir = 0;
        }

        

        // Within the 0.3 s window the body is lerped toward a yaw of 2 times the amplifier and a
        // roll of 15 times it, with the sign set by dir. That gives 8.25 degrees of roll at full
        // speed.
        if (currentSuspensionTime <= suspensionTime && dir == 1)
        {
            currentSuspensionTime += Time.fixedDeltaTime;

            carBodyModel.localRotation = Quaternion.Lerp(carBodyModel.localRotation, Quaternion.Euler(carBodyModel.localEulerAngles.x, -(xAmplifier * maxYAxis), -(maxZAxis * xAmplifier)),dampingUp * Time.fixedDeltaTime);
        }
        else if (currentSuspensionTime <= suspensionTime && dir == -1)
        {
            currentSuspensionTime += Time.fixedDeltaTime;

            carBodyModel.localRotation = Quaternion.Lerp(carBodyModel.localRotation, Quaternion.Euler(carBodyModel.localEulerAngles.x, xAmplifier * maxYAxis, xAmplifier * maxZAxis), dampingUp * Time.fixedDeltaTime);
        }
        else if (currentSuspensionTime > suspensionTime)
        {
            LerpBack();
        }

        // Forward local velocity gives a pitch target of -5 degrees, and backward velocity gives
        // +5.
        var xAxisVelocity = velocityDir.z * xAxisAmplifier;

        carBodyModel.localRotation = Quaternion.Lerp(carBodyModel.localRotation, Quaternion.Euler(xAxisVelocity, carBodyModel.localEulerAngles.y, carBodyModel.localEulerAngles.z),8 * Time.fixedDeltaTime);

        // Stored for the next step's turn detection.
        previewRotation =  transform.rotation;
        previewRight = transform.right;
    }

    private float rotationAngle { get { return Quaternion.Angle(transform.rotation, previewRotation); } }
    private float rotationDirection { get { return Vector3.Dot(previewRight, transform.forward) * -1; } }
}
