/*
 * Turns a swipe between two points into a length and an angle, then answers direction questions
 * against that angle. directionAndLengthTracking always stores the distance, but it stores a new
 * angle only for swipes longer than _minLength. The angle comes from Atan2 in degrees, from -180
 * to 180, with 0 along +x and 90 along +y. The properties ending in 90 test four broad sectors and
 * are also true on the frame I, K, J or L is pressed; the others test eight narrower sectors.
 */
using UnityEngine;

public class Flick 
{
    private float _length;
    public float length { get { return _length; } }

    /// <summary>
    /// A swipe of this length or less keeps the previous angle. The unit is whatever the positions
    /// passed to directionAndLengthTracking use.
    /// </summary>
    private float _minLength = 50f;

    private float _angleInDegrees = -1;
    public float angleInDegrees { get { return _angleInDegrees; } }


    public bool up90
    {
        get
        {
            // Neighbouring ranges share their edges. A swipe at exactly 45 degrees makes both up90
            // and right90 true, and one at 145 degrees makes both up90 and left90 true.
            if (angleInDegrees >= 45 && angleInDegrees <= 145)
            {
                return true;
            }
            if(Input.GetKeyDown(KeyCode.I))
            {
                return true;
            }
            return false;
        }
    }

    public bool up
    {
        get
        {
            if (angleInDegrees >= 67.5f && angleInDegrees <= 122.5f)
            {
                return true;
            }
            return false;
        }
    }
    public bool upRight
    {
        get
        {
            if (angleInDegrees <= 67.5f && angleInDegrees >= 22.5f)
            {
                return true;
            }
            return false;
        }
    }
    public bool upLeft
    {
        get
        {
            if (angleInDegrees <= 167.5f && angleInDegrees >= 122.5f)
            {
                return true;
            }
            return false;
        }
    }

    public bool down90
    {
        get
        {
            if (angleInDegrees <= -45 && angleInDegrees >= -145)
            {
                return true;
            }
            if(Input.GetKeyDown(KeyCode.K))
            {
                return true;
            }
            return false;
        }
    }

    public bool down
    {
        get
        {
            if (angleInDegrees <= -67.5f && angleInDegrees >= -122.5f)
            {
                return true;
            }
            return false;
        }
    }
    public bool downRight
    {
        get
        {
            if (angleInDegrees >= -67.5f && angleInDegrees <= -22.5f)
            {
                return true;
            }
            return false;
        }
    }
    public bool downLeft
    {
        get
        {
            // Only this sector also rejects a short swipe; every other property reads the stored
            // angle whatever the length.
            if (_length < _minLength) { return false; }
            if (angleInDegrees >= -167.5f && angleInDegrees <= -122.5f)
            {
                return true;
            }
            return false;
        }
    }

    public bool left90
    {
        get
        {
            // Atan2 wraps at 180, so the left sector is split into a positive piece and a negative
            // piece around that seam.
            if ((angleInDegrees >= 145 && angleInDegrees <= 180) || (angleInDegrees <= -145 && angleInDegrees >= -180))
            {
                return true;
            }
            if(Input.GetKeyDown(KeyCode.J))
            {
                return true;
            }
            return false;
        }
    }

    public bool left
    {
        get
        {
            if ((angleInDegrees >= 167.5f && angleInDegrees <= 180) || (angleInDegrees <= -167.5f && angleInDegrees >= -180))
            {
                return true;
            }
            return false;
        }
    }

    public bool right90
    {
        get
        {
            if ((angleInDegrees <= 45 && angleInDegrees >= 0) || (angleInDegrees <= 0 && angleInDegrees >= -45))
            {
                return true;
            }
            if(Input.GetKeyDown(KeyCode.L))
            {
                return true;
            }
            return false;
        }
    }
    public bool right
    {
        get
        {
            if ((angleInDegrees <= 22.5f && angleInDegrees >= 0) || (angleInDegrees <= 0 && angleInDegrees >= -22.5f))
            {
                return true;
            }
            return false;
        }
    }

    public void reset()
    {
        _length = 0;
        // -10000 lies outside every sector, so all angle tests are false until the next long
        // enough swipe; only the keyboard fallbacks can still return true.
        _angleInDegrees = -10000;
    }

    public void directionAndLengthTracking(Vector3 _startPosition, Vector3 _endPosition)
    {
        _length = Vector3.Distance(_startPosition, _endPosition);

        if (_length > _minLength)
        {
            var dir = (_endPosition - _startPosition).normalized;
            // Example: start (0,0) and end (0,100) give length 100, which exceeds 50. The
            // direction is (0,1), and Atan2(1,0) is 90 degrees, so up90 and up become true.
            _angleInDegrees = (Mathf.Atan2(dir.y, dir.x) * 180 / Mathf.PI);
        }
    }
}
