/*
 * Combines five forward sensors into steering, throttle and braking values for an AI car. Start
 * gives each sensor the shared ignore layers, tags and transform. Each physics step updates all
 * five, and calculateInput turns left-side versus right-side hit strength into steerInput, and
 * total strength into brakeInput and motorInput. AIFollowPath reads these values and the hit flags
 * to steer around obstacles.
 */
using UnityEngine;

public class AISensor : MonoBehaviour
{
    public Sensor leftSensor = new Sensor();
    public Sensor middleLeftSensor = new Sensor();
    public Sensor middleSensor = new Sensor();
    public Sensor middleRightSensor = new Sensor();
    public Sensor rightSensor = new Sensor();

    /// <summary>
    /// Defaults to layer 2 alone, Unity's built-in Ignore Raycast layer.
    /// </summary>
    public LayerMask ignoreLayers = 1 << 2;
    public TagSelector ignoreTags = new TagSelector();

    float _steerInput;
    float _motorInput;
    float _brakeInput;

    Rigidbody _rigidbody;

    Rigidbody m_rigidbody
    {
        get
        {
            if (_rigidbody == null)
            {
                _rigidbody = GetComponent<Rigidbody>();
            }

            return _rigidbody;
        }
    }

    bool isCarMoving
    {
        // A car with no Rigidbody counts as stopped.
        get { return m_rigidbody != null && m_rigidbody.velocity.magnitude > 1; }
    }

    void Start()
    {
        leftSensor.ignoreLayers = ignoreLayers;
        leftSensor.ignoreTags = ignoreTags;
        leftSensor.transform = transform;

        middleLeftSensor.ignoreLayers = ignoreLayers;
        middleLeftSensor.ignoreTags = ignoreTags;
        middleLeftSensor.transform = transform;

        middleSensor.ignoreLayers = ignoreLayers;
        middleSensor.ignoreTags = ignoreTags;
        middleSensor.transform = transform;

        middleRightSensor.ignoreLayers = ignoreLayers;
        middleRightSensor.ignoreTags = ignoreTags;
        middleRightSensor.transform = transform;

        rightSensor.ignoreLayers = ignoreLayers;
        rightSensor.ignoreTags = ignoreTags;
        rightSensor.transform = transform;
    }

    void FixedUpdate()
    {
        // A stopped car with no current hits skips sensing, so the last computed inputs stay in
        // place.
        if (!isCarMoving && !onHitOneOfAll)
        {
            return;
        }

        leftSensor.update();
        middleLeftSensor.update();
        middleSensor.update();
        middleRightSensor.update();
        rightSensor.update();

        calculateInput();
    }

    void calculateInput()
    {
        // The left pair and the right pair are each summed and remapped from 0..2 to 0..1, and
        // steer is left minus right, so a stronger left hit gives a positive value. A left sum of
        // 1.5 (0.75) against a right sum of 0.5 (0.25) gives steer 0.5.
        var val1 = leftSensor.hitStrength + middleLeftSensor.hitStrength;
        val1 = Calculator.Map(val1, 0, 2, 0, 1);
        var val2 = rightSensor.hitStrength + middleRightSensor.hitStrength;
        val2 = Calculator.Map(val2, 0, 2, 0, 1);
        _steerInput = val1 - val2;

        if (_steerInput == 0 && onHitOneOfAll)
        {
            // Balanced or middle-only hits give zero steer, so the sign of the strongest side
            // reading picks a full turn instead. Mathf.Sign returns 1 for 0, so a middle-only hit
            // steers at +1.
            _steerInput = Mathf.Sign(StrengthOfAll);
        }
        else if (Mathf.Abs(_steerInput) < 0.1f && onHitAll)
        {
            // When all five sensors hit and steering is nearly balanced, steer fully toward the
            // side it leans to.
            _steerInput = Mathf.Sign(_steerInput);
        }

        // Brake adds the middle strength to both side values and remaps 0..3 to 0..1; throttle is
        // the remainder.
        _brakeInput = middleSensor.hitStrength + val1 + val2;
        _brakeInput = Calculator.Map(_brakeInput, 0, 3, 0, 1);
        _motorInput = 1 - _brakeInput;
    }

    public bool onHitPlayer
    {
        get
        {
            return leftSensor.onHitPlayer || middleLeftSensor.onHitPlayer || middleSensor.onHitPlayer || middleRightSensor.onHitPlayer ||
                   rightSensor.onHitPlayer;
        }
    }

    public bool onHitOneOfAll
    {
        get
        {
            return leftSensor.onHit || middleLeftSensor.onHit || middleSensor.onHit || middleRightSensor.onHit || rightSensor.onHit;
        }
    }

    public bool onHitPlayerOneOfAll
    {
        get
        {
            return leftSensor.onHitPlayer || middleLeftSensor.onHitPlayer || middleSensor.onHitPlayer || middleRightSensor.onHitPlayer || rightSensor.onHitPlayer;
        }
    }

    public float StrengthOfAll
    {
        get
        {
            // Strongest of the four side readings by magnitude, keeping its sign. The middle
            // sensor is left out, and ties keep the earlier sensor.
            float _val = leftSensor.hitStrength;

            if (Mathf.Abs(middleLeftSensor.hitStrength) > Mathf.Abs(_val))
            {
                _val = middleLeftSensor.hitStrength;
            }

            if (Mathf.Abs(middleRightSensor.hitStrength) > Mathf.Abs(_val))
            {
                _val = middleRightSensor.hitStrength;
            }

            if (Mathf.Abs(rightSensor.hitStrength) > Mathf.Abs(_val))
            {
                _val = rightSensor.hitStrength;
            }

            return _val;
        }
    }

    public bool onHitAll
    {
        get
        {
            return leftSensor.onHit && middleLeftSensor.onHit && middleSensor.onHit && middleRightSensor.onHit && rightSensor.onHit;
        }
    }

    public float steerInput
    {
        get { return _steerInput; }
    }

    public float motorInput
    {
        get { return _motorInput; }
    }

    public float brakeInput
    {
        get { return _brakeInput; }
    }

    void OnDrawGizmos()
    {
        // Draws each sensor's editor gizmo.
        leftSensor.draw();
        middleLeftSensor.draw();
        middleSensor.draw();
        middleRightSensor.draw();
        rightSensor.draw();
    }
}
