/*
 * Pauses and resumes the game through Time.timeScale, either at once or as a ramp that update
 * advances using real elapsed time, because scaled time stops while paused. update must run every
 * frame for the ramp and the P and U keys to work.
 */
using UnityEngine;

public class Pause
{
    bool _state = false;

    bool _startTimeScale = false;
    bool _scaleDown = false;
    float _timeScaleSpeed = 1f;

    public float realDeltaTime { get { return _realDeltaTime; } }
    public float fixedRealDeltaTime { get { return 0.01f; } }

    float _realDeltaTime;
    float _lastUpdateTime;

    public bool getState()
    {
        return _state;
    }

    public void setState(bool _value)
    {
        Time.timeScale = (_value) ? 0 : 1;

        _state = _value;
    }

    /// <summary>
    /// Starts the ramp from the opposite end. Pausing reports the paused state at once while time
    /// still runs at full speed, and resuming reports unpaused while time is still stopped.
    /// </summary>
    public void setState(bool _value, float _timeScaleSpeed)
    {
        _startTimeScale = true;
        _scaleDown = _value;

        if (_value)
        {
            Time.timeScale = 1;
            _state = true;
        }
        else
        {
            Time.timeScale = 0;
            _state = false;
        }

        this._timeScaleSpeed = _timeScaleSpeed;
    }

    public void update()
    {
        // The first call measures from 0, so its delta is the whole time since startup.
        _realDeltaTime = Time.realtimeSinceStartup - _lastUpdateTime;
        _lastUpdateTime = Time.realtimeSinceStartup;

        if (Input.GetKeyDown(KeyCode.P) && getState() == false)
        {
            setState(true, 1f);
        }
        if (Input.GetKeyDown(KeyCode.U))
        {
            setState(false, 1f);
        }

        if (_startTimeScale)
        {
            if (_scaleDown)
            {
                // At speed 1 the ramp from 1 to 0 takes about one second of real time.
                Time.timeScale = Mathf.Clamp(Time.timeScale - _timeScaleSpeed * _realDeltaTime, 0f, 1f);
                if (Time.timeScale == 0f)
                {
                    _state = true;
                    _startTimeScale = false;
                }
            }
            else
            {
                Time.timeScale = Mathf.Clamp(Time.timeScale + _timeScaleSpeed * _realDeltaTime, 0f, 1f);
                if (Time.timeScale == 1f)
                {
                    _startTimeScale = false;
                }
            }
        }
    }
}
