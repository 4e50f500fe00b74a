/*
 * Plain data holder for a camera's target, rotation angles, distance, offset and field of view.
 */
using UnityEngine;

public class CameraOrientation : MonoBehaviour
{
    public Transform target;
    public float rotationYAxis;
    public float rotationXAxis;
    public float distance = 5.0f;
    public Vector3 offset = Vector3.zero;
    public float fieldOfView = 60.0f;
}
