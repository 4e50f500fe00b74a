/*
 * Turns a handle offset into a camera-relative heading with the same angle math as Joystick, for
 * viewing in the editor. FixedUpdate recomputes the heading each physics step from the center and
 * current points set in the inspector. OnDrawGizmos draws the center circle, a circle at the
 * handle scaled to 70% of the radius, and a 10-unit line along the heading. The camera is captured
 * once in Awake.
 */
using UnityEngine;

public class JoystickInputManager : MonoBehaviour
{

    public static JoystickInputManager Singleton { get; private set; }


    Camera _camera;
    float currentAngle;

    [Space]
    public float _radius;
    public Vector3 _handleCenterPoint;
    public Vector3 _handleCurrentPoint;

    Vector3 _currentDirectionCameraRelative;
    void Awake()
    {
        Singleton = this;
        _camera = Camera.main;
    }

    float calcAngle(Vector3 _from, Vector3 _to)
    {
        Vector3 _v3 = _to - _from;
        float _angle = Mathf.Atan2(_v3.x, _v3.y) * Mathf.Rad2Deg;
        _angle *= -1f;
        return _angle;
    }
    void FixedUpdate()
    {
        // An offset straight up in x-y gives angle 0, so the heading is the backward direction of
        // the camera's yaw.
        float _a_2 = calcAngle(_handleCenterPoint, _handleCurrentPoint);
        Quaternion rotation = Quaternion.Euler(0, _camera.transform.eulerAngles.y + -_a_2, 0);
        _currentDirectionCameraRelative = (rotation * -Vector3.forward).normalized;
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(_handleCenterPoint, _radius);

        Gizmos.color = Color.grey;
        Gizmos.DrawWireSphere(_handleCurrentPoint, _radius * 0.7f);

        Gizmos.color = Color.yellow;
        Gizmos.DrawLine(_handleCenterPoint, _handleCenterPoint + _currentDirectionCameraRelative*10f);
    }

    Vector3 ScreenToWorldPoint(Vector3 _screenPoint)
    {
        return _camera.ScreenToWorldPoint(_screenPoint);
    }
}
