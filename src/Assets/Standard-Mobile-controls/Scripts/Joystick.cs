/*
 * Turns touch drags on an on-screen control into driving input for the player's car, using either
 * a free two-axis stick or a slider that moves only horizontally. Update watches up to four taps,
 * latches the first one that lands near the control, and keeps the handle inside a radius around
 * its resting center. LateUpdate then turns the handle's offset into a camera-relative target
 * heading, sets gear, motor, brake and handbrake on the vehicle controller, and writes the
 * rigidbody's yaw angular velocity directly. Gamepad or keyboard input takes priority over touch
 * when present. The input method is a static value saved in ObscuredPrefs, and Refresh must run
 * after it changes so that area, handle and radius match it.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class Joystick : MonoBehaviour
{
    /// <summary>
    /// Stored as an int in ObscuredPrefs, so reordering the members would change what saved
    /// settings mean.
    /// </summary>
    public enum InputMethod
    {
        Stick,
        Slider
    }

    /// <summary>
    /// Objects and tuning for the stick; its range amplifiers are applied in Refresh only when
    /// applyAmplifiers is set.
    /// </summary>
    [System.Serializable]
    public class StickSettings
    {
        public GameObject area;
        public GameObject handle;
        public bool applyAmplifiers = false;
        /// <summary>
        /// Evaluated on 1 - |dot| between the car's forward and the target direction, and clamped
        /// to 0..1 before use; the phone variants apply when ScreenDiagonalInches is below 6.
        /// </summary>
        public AnimationCurve steeringCurvePhone = AnimationCurve.Linear(0, 0, 1, 1);
        public float phoneRangeAmplifier = 1.2f;
        public AnimationCurve steeringCurveTablet = AnimationCurve.Linear(0, 0, 1, 1);
        public float tabletRangeAmplifier = 1f;
    }

    /// <summary>
    /// Objects and tuning for the slider; Refresh applies its range amplifier without any flag, and
    /// the deadzone fields are read in SliderFixedUpdate2.
    /// </summary>
    [System.Serializable]
    public class SliderSettings
    {
        public GameObject area;
        public GameObject handle;
        public AnimationCurve steeringCurvePhone = AnimationCurve.Linear(0, 0, 1, 1);
        public float phoneRangeAmplifier = 1.2f;
        public AnimationCurve steeringCurveTablet = AnimationCurve.Linear(0, 0, 1, 1);
        public float tabletRangeAmplifier = 1f;
        public bool deadzoneEnabled = true;
        public float deadzoneRange = 0.3f;
        public float deadzoneAmplifier = 2f;
    }

    /// <summary>
    /// Static, so every instance shares one method; Slider is used until Awake loads the saved
    /// value.
    /// </summary>
    private static InputMethod _inputMethod = InputMethod.Slider;

    private GameObject area;
    private GameObject handle;
    /// <summary>
    /// Resting local position of the handle, copied from startLocalPosition in Refresh; the drag
    /// offset is measured from here.
    /// </summary>
    private Vector3 center;


    //Mobile input variables
    private float radius = 0f;
    //
    public StickSettings stickSettings = new StickSettings();
    public SliderSettings sliderSettings = new SliderSettings();

    /// <summary>
    /// The setter saves the choice and refreshes the Singleton instance, which may be a different
    /// Joystick than the one assigning it.
    /// </summary>
    public static InputMethod inputMethod
    {
        get
        {
            return _inputMethod;
        }
        set
        {
            _inputMethod = value;
            ObscuredPrefs.SetInt("controlInputMethod", (int)value);
            if (Singleton != null) Singleton.Refresh();
        }
    }


    private EVP.VehicleController _vehicleController;

    /// <summary>
    /// Cached lazily from the player's car, so it stays null and steering is skipped until a car
    /// exists; the empty setSmoothRotation runs once when the cache is filled.
    /// </summary>
    public EVP.VehicleController vehicleController
    {
        get
        {
            if (_vehicleController == null && GameManager.Player.car != null)
            {

                _vehicleController = GameManager.Player.car.vehicleController;
                setSmoothRotation();
            }
            return _vehicleController;
        }
    }

    private CBController _cbControler;

    public CBController cbControler
    {
        get
        {
            if (_cbControler == null && GameManager.Player.car != null)
            {
                _cbControler = GameManager.Player.car.GetComponent<CBController>();
            }
            return _cbControler;
        }
    }

    /// <summary>
    /// When false, touch steering, gamepad control and desktop control are all skipped, so the car
    /// falls through to the idle branch.
    /// </summary>
    public bool isEnabled = true;

    public static Joystick Singleton;
    new public Camera camera;
    private UIPanel panel;
    private Tap tap;
    /// <summary>
    /// True while a tap that began on the control is held; Update sets it, and the steering methods
    /// read it.
    /// </summary>
    public bool _tapDown;
    private Vector3 gamepadInputVector;
    private Vector3 velocity;
    private Vector3 direction;
    public static float Angle = 0f;
    /// <summary>
    /// Target heading from the most recent steering frame, stored in a static field.
    /// </summary>
    public static Quaternion rotation = Quaternion.identity;
    /// <summary>
    /// Passed on to GamepadControl and DesktopControl; for touch, it overrides the inputs at the
    /// end of each steering step so the car is parked with zero yaw rate.
    /// </summary>
    public bool ignoreInput;
    private Vector3 v1;
    private Vector3 v2;
    private Vector3 rotationVector;
    private Vector3 pos;
    private Vector3 startLocalPosition;
    public float angle;
    /// <summary>
    /// Extra steering factor that only SliderFixedUpdate applies.
    /// </summary>
    public float steerAmplifier = 1f;
    /// <summary>
    /// Scales the sideways dot product (-1..1) into yaw angular velocity.
    /// </summary>
    private float rotationAmplifier = 3;

    /// <summary>
    /// Order matters here. Singleton is set first so the inputMethod setter's Refresh runs on this
    /// instance and assigns handle before its start position is read. The explicit Refresh then
    /// recomputes center from that start position. The panel starts fully transparent.
    /// </summary>
    void Awake()
    {
        if (Singleton == null)
            Singleton = this;

        if (ConfigDataManager.Singleton != null) ConfigDataManager.Singleton.setData(this);

        inputMethod = (InputMethod)ObscuredPrefs.GetInt("controlInputMethod", (int)InputMethod.Slider);

        startLocalPosition = handle.transform.localPosition;
        Refresh();
        camera = Camera.main;
        panel = GetComponent<UIPanel>();
        panel.alpha = 0;
    }

    /// <summary>
    /// Picks the area and handle for the current method and activates only those. Radius is derived
    /// from the area's x scale: for example, a scale of 200 gives 100, times 1.8 is 180, and a
    /// slider on a phone with amplifier 1.2 gives 216.
    /// </summary>
    public void Refresh()
    {
        area = _inputMethod == InputMethod.Slider ? sliderSettings.area : stickSettings.area;
        handle = _inputMethod == InputMethod.Slider ? sliderSettings.handle : stickSettings.handle;

        sliderSettings.area.SetActive(_inputMethod == InputMethod.Slider);
        sliderSettings.handle.SetActive(_inputMethod == InputMethod.Slider);

        stickSettings.area.SetActive(_inputMethod == InputMethod.Stick);
        stickSettings.handle.SetActive(_inputMethod == InputMethod.Stick);

        center = startLocalPosition; ;
        radius = area.transform.localScale.x / 2f;

        radius *= 1.8f;
        if (_inputMethod == InputMethod.Slider)
        {
            // Screens under 6 inches diagonal use the phone amplifier; all others use the tablet
            // one.
            var sliderRangeAmplifier = Calculator.ScreenDiagonalInches < 6f ? sliderSettings.phoneRangeAmplifier : sliderSettings.tabletRangeAmplifier;
            radius *= sliderRangeAmplifier;
        }
        else if (_inputMethod == InputMethod.Stick && stickSettings.applyAmplifiers)
        {
            var stickRangeAmplifier = Calculator.ScreenDiagonalInches < 6f ? stickSettings.phoneRangeAmplifier : stickSettings.tabletRangeAmplifier;
            radius *= stickRangeAmplifier;
        }
    }

    void setSmoothRotation()
    {
    }

    /// <summary>
    /// SetActive(false) does not stop the current call, so one more steering step runs before
    /// OnDisable. Steering runs here, after Update has moved the handle for this frame.
    /// </summary>
    void LateUpdate()
    {
        if (!GameManager.Player.joystickControl)
        {
            gameObject.SetActive(false);
        }

        if (_inputMethod == InputMethod.Slider) SliderFixedUpdate();
        else if (_inputMethod == InputMethod.Stick) StickFixedUpdate();
    }

    void OnEnable()
    {
        if (GameManager.interfaceSettings != null) GameManager.interfaceSettings.setPositions();
    }

    void OnDisable()
    {
        if (RootApplication.Singleton != null)
        {
            RootApplication.Singleton.switchEntityByKey("empty", false);
        }

    }

    /// <summary>
    /// Atan2(x, y) measures the angle from the +y axis toward +x, and negating it makes rightward
    /// negative. Examples: an offset of (0,1) gives 0, (1,0) gives -90, (-1,0) gives 90, and (0,-1)
    /// gives -180.
    /// </summary>
    float calcAngle(Vector3 _from, Vector3 _to)
    {
        Vector3 _v3 = _to - _from;
        float _angle = Mathf.Atan2(_v3.x, _v3.y) * Mathf.Rad2Deg;
        _angle *= -1f;
        return _angle;
    }

    /// <summary>
    /// Input priority is gamepad first, then keyboard, then touch; each of the first two returns
    /// after delegating, so touch is ignored in that frame.
    /// </summary>
    void StickFixedUpdate()
    {
        if (vehicleController == null || !cbControler.enabled) return;

        gamepadInputVector = new Vector3(
            InputManager.gamepad.Horizontal,
            InputManager.gamepad.Vertical, 0f);

        // Gamepad movement beyond 0.1 or Button1 hands control to GamepadControl and hides the
        // touch panel.
        if (Mathf.Abs(gamepadInputVector.magnitude) > 0.1f || InputManager.gamepad.Button1)
        {
            if (isEnabled)
            {
                if (panel.alpha > 0f)
                {
                    panel.alpha = 0;
                }
                GamepadControl.instance.ignoreInput = ignoreInput;
                GamepadControl.instance.Update(vehicleController);
                return;
            }
        }

        if (Mathf.Abs(InputManager.desktop.Vertical) > 0.1f ||
                Mathf.Abs(InputManager.desktop.Horizontal) > 0.1f)
        {
            if (isEnabled)
            {
                if (panel.alpha > 0f)
                {
                    panel.alpha = 0;
                }
                DesktopControl.instance.ignoreInput = ignoreInput;
                DesktopControl.instance.Update(vehicleController);
                return;
            }
        }

        if (_tapDown && isEnabled)
        {
            // Sideways slip sets the handbrake: direction.x is the lateral share of the normalized
            // velocity in car space. |x| of 0.2 maps to 0 and |x| of 1 maps to 0.9.
            velocity = vehicleController.m_rigidbody.velocity;
            direction = vehicleController.transform.InverseTransformDirection(velocity.normalized);
            vehicleController.handbrakeInput = Calculator.Map(Mathf.Abs(direction.x), 0.2f, 1f, 0, 0.9f);

            v1 = handle.transform.localPosition;
            v2 = center;
            float _a_2 = calcAngle(v2, v1);
            if (camera == null)
            {
                camera = Camera.main;
                Debug.LogError("Something is wrong with reference to main camera");
            }

            // The target yaw is the camera's yaw minus the handle angle, so the handle is read
            // relative to the camera. rotationVector is the backward direction of that yaw.
            rotation = Quaternion.Euler(0, (camera != null ? camera.transform.eulerAngles.y : 0f) + -_a_2, 0);
            angle = rotation.eulerAngles.y;
            rotationVector = rotation * -Vector3.forward;


            // While the reverse button is held, reverse gear is chosen with half brake; otherwise
            // forward gear with no brake. Full motor is applied either way.
            if (JoystickCarDirection.Singleton != null && JoystickCarDirection.Singleton.isPressed)
            {
                vehicleController.gearInput = -1.0f;
                vehicleController.brakeInput = 0.5f;
            }
            else
            {
                vehicleController.gearInput = 1.0f;
                vehicleController.brakeInput = 0f;
            }

            vehicleController.motorInput = 1.0f;

            if (Camera.main != null)
            {
                // _a_2 is reused here as the sideways dot (how far the target lies to the car's
                // right), which sets the sign and size of the turn.
                _a_2 = Vector3.Dot(vehicleController.transform.right, rotationVector.normalized);
                float _dot = Vector3.Dot(vehicleController.transform.forward, rotationVector.normalized);

                float smother_to_original = 1f;
                smother_to_original = Calculator.Map(1 + _dot, 0f, 0.27f, 0f, 1f);
                smother_to_original = Calculator.Map(smother_to_original, 0f, 0.27f, 0f, 1f);

                // The curve input 1 - |dot| is 0 when the target lies along the car's axis and 1
                // when it is perpendicular. After clamping and doubling, the turn is multiplied by
                // 1 to 3.
                float curveValue = Calculator.ScreenDiagonalInches < 6f ?
                 stickSettings.steeringCurvePhone.Evaluate(1f - Mathf.Abs(_dot)) : stickSettings.steeringCurveTablet.Evaluate(1f - Mathf.Abs(_dot));
                curveValue = Mathf.Clamp(curveValue, 0f, 1f) * 2f;
                _a_2 *=  (1f + curveValue);




                // Worked example: a target 30° to the right gives a sideways dot of 0.5 and a
                // forward dot of 0.866. A linear curve gives 0.134, doubled to 0.268, so 0.5 ×
                // 1.268 = 0.634; × 3 gives 1.9, so steerNew = -1.9 with steerAmplifierJoystick at
                // 1. This replaces whatever yaw rate the physics produced.
                float steerNew = -_a_2 * rotationAmplifier * vehicleController.steerAmplifierJoystick;
                vehicleController.m_rigidbody.angularVelocity = new Vector3(0, steerNew, 0);
                // steerNew values from 0.5 to 3 add 0 to 0.3 of forward velocity each frame.
                vehicleController.m_rigidbody.velocity += vehicleController.transform.forward * Calculator.Map(steerNew, 0.5f, 3, 0, 0.3f);
            }
        }
        else
        {
            // With no touch, a held reverse button still backs the car up; otherwise the car is
            // parked with the handbrake.
            if (JoystickCarDirection.Singleton != null && JoystickCarDirection.Singleton.isPressed)
            {
                vehicleController.gearInput = -1.0f;
                vehicleController.motorInput = 1.0f;
                vehicleController.handbrakeInput = 0;
                vehicleController.brakeInput = 0.5f;
            }
            else
            {
                vehicleController.gearInput = 0f;
                vehicleController.motorInput = 0f;
                vehicleController.handbrakeInput = 1.0f;
                vehicleController.brakeInput = 0;
            }
        }

        // This runs after every branch, so ignoreInput always wins over touch input for this
        // frame.
        if (ignoreInput)
        {
            vehicleController.gearInput = 0;
            vehicleController.motorInput = 0f;
            vehicleController.handbrakeInput = 1f;
            vehicleController.brakeInput = 0;
            vehicleController.m_rigidbody.angularVelocity = Vector3.zero;
        }

    }

    /// <summary>
    /// Same flow as StickFixedUpdate, but the turn angle comes from how far the handle slides from
    /// center instead of from its direction alone.
    /// </summary>
    void SliderFixedUpdate()
    {
        if (vehicleController == null || !cbControler.enabled) return;

        gamepadInputVector = new Vector3(
            InputManager.gamepad.Horizontal,
            InputManager.gamepad.Vertical, 0f);

        if (Mathf.Abs(gamepadInputVector.magnitude) > 0.1f || InputManager.gamepad.Button1)
        {
            if (isEnabled)
            {
                if (panel.alpha > 0f)
                {
                    panel.alpha = 0;
                }
                GamepadControl.instance.ignoreInput = ignoreInput;
                GamepadControl.instance.Update(vehicleController);
                return;
            }
        }

        if (Mathf.Abs(InputManager.desktop.Vertical) > 0.1f ||
                Mathf.Abs(InputManager.desktop.Horizontal) > 0.1f)
        {
            if (isEnabled)
            {
                if (panel.alpha > 0f)
                {
                    panel.alpha = 0;
                }
                DesktopControl.instance.ignoreInput = ignoreInput;
                DesktopControl.instance.Update(vehicleController);
                return;
            }
        }

        if (_tapDown && isEnabled)
        {
            velocity = vehicleController.m_rigidbody.velocity;
            direction = vehicleController.transform.InverseTransformDirection(velocity.normalized);

            vehicleController.handbrakeInput = Calculator.Map(Mathf.Abs(direction.x), 0.2f, 1f, 0, 0.9f);

            v1 = handle.transform.localPosition;
            v2 = center;
            float _a_2 = calcAngle(v2, v1);

            // Because the slider pins the handle's y to center, calcAngle gives ±90 (0 at center).
            // Example: the handle 0.45·radius to the right gives 0.5 × -100 = -50, so the target
            // yaw is the camera's yaw plus 50 degrees.
            float steerInput = Calculator.Map((v2 - v1).magnitude, 0, radius * 0.9f, 0, 1) * Calculator.Map(_a_2, -90f, 90f, -100, 100);
            _a_2 = steerInput;
            if (camera == null)
            {
                camera = Camera.main;
                Debug.LogError("Something is wrong with reference to main camera");
            }

            rotation = Quaternion.Euler(0, (camera != null ? camera.transform.eulerAngles.y : 0f) + -_a_2, 0);
            angle = rotation.eulerAngles.y;

            rotationVector = rotation * -Vector3.forward;

            if (JoystickCarDirection.Singleton != null && JoystickCarDirection.Singleton.isPressed)
            {
                vehicleController.gearInput = -1.0f;
                vehicleController.brakeInput = 0.5f;
            }
            else
            {
                vehicleController.gearInput = 1.0f;
                vehicleController.brakeInput = 0f;
            }

            vehicleController.motorInput = 1.0f;

            if (Camera.main != null)
            {
                _a_2 = Vector3.Dot(vehicleController.transform.right, rotationVector.normalized);
                float _dot = Vector3.Dot(vehicleController.transform.forward, rotationVector.normalized);

                float smother_to_original = 1f;
                smother_to_original = Calculator.Map(1 + _dot, 0f, 0.27f, 0f, 1f);
                smother_to_original = Calculator.Map(smother_to_original, 0f, 0.27f, 0f, 1f);

                float curveValue = Calculator.ScreenDiagonalInches < 6f ?
                 sliderSettings.steeringCurvePhone.Evaluate(1f - Mathf.Abs(_dot)) : sliderSettings.steeringCurveTablet.Evaluate(1f - Mathf.Abs(_dot));
                curveValue = Mathf.Clamp(curveValue, 0f, 1f) * 2f;
                _a_2 *= (1f + curveValue);
                // Only the slider path multiplies by steerAmplifier.
                _a_2 *= steerAmplifier;
                float steerNew = -_a_2 * rotationAmplifier * vehicleController.steerAmplifierJoystick;
                vehicleController.m_rigidbody.angularVelocity = new Vector3(0, steerNew, 0);
                vehicleController.m_rigidbody.velocity += vehicleController.transform.forward * Calculator.Map(steerNew, 0.5f, 3, 0, 0.3f);
            }
        }
        else
        {
            if (JoystickCarDirection.Singleton != null && JoystickCarDirection.Singleton.isPressed)
            {
                vehicleController.gearInput = -1.0f;
                vehicleController.motorInput = 1.0f;
                vehicleController.handbrakeInput = 0;
                vehicleController.brakeInput = 0.5f;
            }
            else
            {
                vehicleController.gearInput = 0f;
                vehicleController.motorInput = 0f;
                vehicleController.handbrakeInput = 1.0f;
                vehicleController.brakeInput = 0;
            }
        }

        if (ignoreInput)
        {
            vehicleController.gearInput = 0;
            vehicleController.motorInput = 0f;
            vehicleController.handbrakeInput = 1f;
            vehicleController.brakeInput = 0;
            vehicleController.m_rigidbody.angularVelocity = Vector3.zero;
        }


    }


    /// <summary>
    /// Slider variant in which steer input is the handle distance over half the radius times the
    /// side mapped to ±1. The curve is evaluated on |steerInput|, and the yaw rate comes from the
    /// curve and the steer sign rather than from the dot product.
    /// </summary>
    void SliderFixedUpdate2()
    {
        if (vehicleController == null || !cbControler.enabled) return;

        gamepadInputVector = new Vector3(
            InputManager.gamepad.Horizontal,
            InputManager.gamepad.Vertical, 0f);

        if (Mathf.Abs(gamepadInputVector.magnitude) > 0.1f || InputManager.gamepad.Button1)
        {
            if (isEnabled)
            {
                if (panel.alpha > 0f)
                {
                    panel.alpha = 0;
                }
                GamepadControl.instance.ignoreInput = ignoreInput;
                GamepadControl.instance.Update(vehicleController);
                return;
            }
        }

        if (Mathf.Abs(InputManager.desktop.Vertical) > 0.1f ||
                Mathf.Abs(InputManager.desktop.Horizontal) > 0.1f)
        {
            if (isEnabled)
            {
                if (panel.alpha > 0f)
                {
                    panel.alpha = 0;
                }
                DesktopControl.instance.ignoreInput = ignoreInput;
                DesktopControl.instance.Update(vehicleController);
                return;
            }
        }

        if (_tapDown && isEnabled)
        {
            velocity = vehicleController.m_rigidbody.velocity;
            direction = vehicleController.transform.InverseTransformDirection(velocity.normalized);

            vehicleController.handbrakeInput = Calculator.Map(Mathf.Abs(direction.x), 0.2f, 1f, 0, 0.9f);

            v1 = handle.transform.localPosition;
            v2 = center;
            float _a_2 = calcAngle(v2, v1);

            float steerInput = Calculator.Map((v2 - v1).magnitude, 0, radius * 0.5f, 0, 1) * Calculator.Map(_a_2, -90f, 90f, -1, 1);
            _a_2 = steerInput;
            if (camera == null)
            {
                camera = Camera.main;
                Debug.LogError("Something is wrong with reference to main camera");
            }

            rotation = Quaternion.Euler(0, (camera != null ? camera.transform.eulerAngles.y : 0f) + -_a_2, 0);
            angle = rotation.eulerAngles.y;

            rotationVector = rotation * -Vector3.forward;

            if (JoystickCarDirection.Singleton != null && JoystickCarDirection.Singleton.isPressed)
            {
                vehicleController.gearInput = -1.0f;
                vehicleController.brakeInput = 0.5f;
            }
            else
            {
                vehicleController.gearInput = 1.0f;
                vehicleController.brakeInput = 0f;
            }

            vehicleController.motorInput = 1.0f;

            if (Camera.main != null)
            {
                _a_2 = Vector3.Dot(vehicleController.transform.right, rotationVector.normalized);
                float _dot = Vector3.Dot(vehicleController.transform.forward, rotationVector.normalized);

                float smother_to_original = 1f;
                smother_to_original = Calculator.Map(1 + _dot, 0f, 0.27f, 0f, 1f);
                smother_to_original = Calculator.Map(smother_to_original, 0f, 0.27f, 0f, 1f);

                // angle takes the sideways dot here instead of the heading in degrees.
                angle = _a_2;
                float curveValue = Calculator.ScreenDiagonalInches < 6f ?
                 sliderSettings.steeringCurvePhone.Evaluate(Mathf.Abs(steerInput)) : sliderSettings.steeringCurveTablet.Evaluate(Mathf.Abs(steerInput));
                curveValue = Mathf.Clamp(curveValue, 0f, 1f) * 2f;
                _a_2 *= (1f + curveValue);


                float steerNew = -_a_2 * rotationAmplifier * vehicleController.steerAmplifierJoystick;
                // Example: steerInput 0.5 with a linear curve gives curveValue 1.0, so the yaw
                // rate is -1 × 1.0 × 2 = -2.
                vehicleController.m_rigidbody.angularVelocity = new Vector3(0, -Mathf.Sign(steerInput) * curveValue * 2f, 0);
                vehicleController.m_rigidbody.velocity += vehicleController.transform.forward * Calculator.Map(steerNew, 0.5f, 3, 0, 0.3f);


                // Inside the deadzone, the yaw rate is replaced by a turn toward the backward
                // direction of the camera's yaw. |dot| ≥ 0.9 gives 0; a dot of 0.5 gives 0.5 ×
                // sign(dot), multiplied by deadzoneAmplifier (2 gives 1).
                if (sliderSettings.deadzoneEnabled && Mathf.Abs(steerInput) < sliderSettings.deadzoneRange)
                {
                    rotation = Quaternion.Euler(0, camera != null ? camera.transform.eulerAngles.y : 0f, 0);
                    rotationVector = rotation * -Vector3.forward;

                    _dot = Vector3.Dot(vehicleController.transform.forward, rotationVector.normalized);

                    float move_angle_deadzone = (1 - Calculator.Map(Mathf.Abs(_dot), 0.1f, 0.9f, 0, 1)) * Mathf.Sign(_dot);
                    vehicleController.m_rigidbody.angularVelocity = new Vector3(0, move_angle_deadzone * sliderSettings.deadzoneAmplifier, 0);
                    Debug.LogError(move_angle_deadzone);
                }
            }
        }
        else
        {
            if (JoystickCarDirection.Singleton != null && JoystickCarDirection.Singleton.isPressed)
            {
                vehicleController.gearInput = -1.0f;
                vehicleController.motorInput = 1.0f;
                vehicleController.handbrakeInput = 0;
                vehicleController.brakeInput = 0.5f;
            }
            else
            {
                vehicleController.gearInput = 0f;
                vehicleController.motorInput = 0f;
                vehicleController.handbrakeInput = 1.0f;
                vehicleController.brakeInput = 0;
            }
        }

        if (ignoreInput)
        {
            vehicleController.gearInput = 0;
            vehicleController.motorInput = 0f;
            vehicleController.handbrakeInput = 1f;
            vehicleController.brakeInput = 0;
            vehicleController.m_rigidbody.angularVelocity = Vector3.zero;
        }

    }

    /// <summary>
    /// Keeps the handle at center while timeScale is below 1. Otherwise it finds a new tap on the
    /// control, follows it until release, and fades the panel in.
    /// </summary>
    void Update()
    {
        if (!GameManager.Player.joystickControl) return;
        if (Time.timeScale < 1) handle.transform.localPosition = center;
        // Checks at most four touches and stops once one is latched, so a second finger cannot
        // take over mid-drag.
        for (int i = 0; i < 4; i++)
        {
            if (_tapDown) break;

            var _tap = InputManager.getTap(i);
            if (_tap.down)
            {
                // The tap is accepted if it did not hit the GUI layer, or if it also hit Default,
                // and it must fall within clickArea.
                if (!_tap.hitTestWithLayer("GUI") || _tap.hitTestWithLayer("Default"))
                {
                    if (clickArea(_tap.position))
                    {
                        _tapDown = true;
                        tap = _tap;
                    }
                }
            }
        }

        // The latched tap is released when it lifts; tap itself stays assigned until a new one is
        // latched.
        if (tap != null && tap.up)
        {
            _tapDown = false;
        }

        if (_tapDown)
        {
            // Converts pixels to UI-root units and makes x relative to the right screen edge. The
            // offset from the handle's rest point, taking its parent's position into account, is
            // then clamped to radius.
            pos = tap.position * UIRoot.GetPixelSizeAdjustment(gameObject); ;
            pos.x -= (float)Screen.width * UIRoot.GetPixelSizeAdjustment(gameObject); ;
            pos = center + Vector3.ClampMagnitude(pos - (center + handle.transform.parent.transform.localPosition), radius);
            // The slider only moves horizontally.
            if (_inputMethod == InputMethod.Slider) pos.y = center.y;
            handle.transform.localPosition = pos;

            // Alpha rises at 5 per second up to 0.6, so a fade from 0 takes 0.12 seconds.
            panel.alpha = Mathf.Clamp(panel.alpha + Time.deltaTime * 5f, 0f, 0.6f);
        }
        else
        {
            panel.alpha = Mathf.Clamp(panel.alpha + Time.deltaTime * 5f, 0f, 0.6f);
            handle.transform.localPosition = center;
        }
    }

    /// <summary>
    /// Uses the same coordinate conversion as the drag, but accepts taps up to three times the
    /// handle radius from the rest point, which makes the touch zone larger than the handle's
    /// travel.
    /// </summary>
    private bool clickArea(Vector3 tapPosition)
    {
        pos = tapPosition * UIRoot.GetPixelSizeAdjustment(gameObject); ;
        pos.x -= (float)Screen.width * UIRoot.GetPixelSizeAdjustment(gameObject);
        pos -= center + handle.transform.parent.transform.localPosition;
        return pos.magnitude < radius * 3f;
    }

    private float areaHalfHeight
    {
        get { return area.transform.localScale.y * 0.3f; }
    }
    private float areaHalfWidth
    {
        get { return area.transform.localScale.x * 0.3f; }
    }

    /// <summary>
    /// Returns the world position of the active area, or the origin before Refresh has assigned
    /// one.
    /// </summary>
    public Vector3 GetAreaPosition()
    {
        if (area != null)
        {
            return area.transform.position;
        }
        else
            return Vector3.zero;
    }
}
