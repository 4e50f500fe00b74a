/*
 * Turns the gamepad's stick and Button1 state into inputs for an EVP.VehicleController on each
 * Update call, through a lazily created shared instance. The stick angle is combined with the main
 * camera's yaw to get a wanted direction. The car is then turned by writing its rigidbody's
 * angular velocity directly. ignoreInput is checked last, so it overrides everything set before
 * it.
 */
using UnityEngine;

public class GamepadControl
{
    Quaternion rotation = Quaternion.identity;

    float rotationAmplifier = 6;

    static GamepadControl instanceInternal;

    public bool ignoreInput = false;

    public static GamepadControl instance
    {
        get
        {
            if (instanceInternal == null)
            {
                instanceInternal = new GamepadControl();
            }
            return instanceInternal;
        }
    }

    public void Update(EVP.VehicleController _vehicleController)
    {
        Camera cam = Camera.main;

        var direction = new Vector3(InputManager.gamepad.Horizontal, InputManager.gamepad.Vertical, 0.0f);

        Vector3 velocity = _vehicleController.m_rigidbody.velocity;
        Vector3 localVelDir = _vehicleController.transform.InverseTransformDirection(velocity.normalized);

        // The sideways share of the velocity direction drives the handbrake. It is passed to
        // Calculator.Map with the ranges 0.2..1 and 0..0.9.
        _vehicleController.handbrakeInput = Calculator.Map(Mathf.Abs(localVelDir.x), 0.2f, 1.0f, 0.0f, 0.9f);

        var dirAngle = calcAngle(new Vector3(0.0f, 0.0f, 0.0f), direction);

        if (direction.magnitude == 0)
        {
            dirAngle = 0;
        }

        // For example, the stick fully right gives a calcAngle of -90, so the target yaw is the
        // camera yaw plus 90. With no camera the yaw starts from 0.
        rotation = Quaternion.Euler(0.0f, (cam != null ? cam.transform.eulerAngles.y : 0.0f) + -dirAngle, 0.0f);


        var wantedDir = rotation * -Vector3.forward;

        // Button1 selects reverse with half brake; otherwise the car gets forward gear and no
        // brake. The motor is set fully on in both cases.
        if (InputManager.gamepad.Button1)
        {
            _vehicleController.gearInput = -1;
            _vehicleController.brakeInput = 0.5f;
        }
        else
        {
            _vehicleController.gearInput = 1;
            _vehicleController.brakeInput = 0;
        }

        _vehicleController.motorInput = 1;

        if (Camera.main != null)
        {
            dirAngle = Vector3.Dot(_vehicleController.transform.right, wantedDir.normalized);
            float d = Vector3.Dot(_vehicleController.transform.forward, wantedDir.normalized);
            float f = 1;
            f = Calculator.Map(1 + d, 0, 0.27f, 0, 1);
            f = Calculator.Map(f, 0, 0.27f, 0, 1);

            // When the wanted direction is well ahead (d > 0.5), the turn is boosted. At d = 1 the
            // factor is 6.
            if (d > 0.5f)
            {
                dirAngle *= 3 * (1 + d);
            }

            // In reverse, the stick's x value drives the turn instead of the camera-relative
            // direction.
            if (_vehicleController.gearInput != -1)
            {
                _vehicleController.m_rigidbody.angularVelocity = new Vector3(0, -dirAngle * rotationAmplifier * _vehicleController.steerAmplifierJoystick * f, 0);
            }
            else
            {
                _vehicleController.m_rigidbody.angularVelocity = new Vector3(0, -(direction.x * 0.5f) * rotationAmplifier * _vehicleController.steerAmplifierJoystick * f, 0);
            }

        }

        if (ignoreInput)
        {
            _vehicleController.gearInput = 0;
            _vehicleController.motorInput = 0;
            _vehicleController.handbrakeInput = 1;
            _vehicleController.brakeInput = 0;
            _vehicleController.m_rigidbody.angularVelocity = Vector3.zero;
        }
    }

    /// <summary>
    /// Returns the stick's angle in degrees from straight up, negated. An input of (0,1) gives 0,
    /// and (1,0) gives -90.
    /// </summary>
    float calcAngle(Vector3 _from, Vector3 _to)
    {
        var v3 = _to - _from;
        var ret = Mathf.Rad2Deg * Mathf.Atan2(v3.x, v3.y);

        return -ret;
    }
}
