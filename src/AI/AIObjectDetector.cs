/*
 * Keeps a list of transforms whose colliders on the AIDetectorLayer overlap a trigger sphere added
 * to this object, and tracks the nearest one lying ahead. init puts this object on that same
 * layer, so detectors register one another.
 */
using System.Collections.Generic;
using UnityEngine;

public class AIObjectDetector : MonoBehaviour
{
    SphereCollider _sphereCollider;
    /// <summary>
    /// Adds a new SphereCollider on first access rather than fetching an existing one.
    /// </summary>
    private SphereCollider m_sphereCollider
    {
        get
        {
            if (_sphereCollider == null)
            {
                _sphereCollider = gameObject.AddComponent<SphereCollider>();
            }
            return _sphereCollider;
        }
    }

    public bool isDetected
    {
        get
        {
            return detectedTransforms.Count > 0;
        }
    }

    public Transform closestTransform;

    private void Start()
    {
        init(2f);
    }

    public List<Transform> detectedTransforms = new List<Transform>();

    /// <summary>
    /// Compares squared distances and skips anything not in front (the dot product of forward and
    /// direction is at most 0). Returns null when nothing qualifies.
    /// </summary>
    Transform GetClosestTransform()
    {
        Transform tMin = null;
        float minDist = Mathf.Infinity;

        Vector3 currentPos = transform.position;

        foreach (Transform t in detectedTransforms)
        {
            Vector3 dir = t.position - currentPos;
            float dist = dir.sqrMagnitude;
            float angle = Vector3.Dot(transform.forward, dir.normalized);
            if (angle > 0f && dist < minDist)
            {
                minDist = dist;
                tMin = t;
            }
        }

        return tMin;
    }

    public void init(float _radius)
    {
        m_sphereCollider.radius = _radius;
        gameObject.layer = LayerMask.NameToLayer("AIDetectorLayer");
        m_sphereCollider.isTrigger = true;
    }

    void OnTriggerEnter(Collider other)
    {
        if (LayerMask.LayerToName(other.gameObject.layer) != "AIDetectorLayer")
        {
            return;
        }

        detectedTransforms.Add(other.transform);
        // closestTransform is refreshed only on enter and exit, so between those events it
        // reflects positions at the last event.
        closestTransform = GetClosestTransform();
    }

    private void OnTriggerExit(Collider other)
    {
        if (LayerMask.LayerToName(other.gameObject.layer) != "AIDetectorLayer")
        {
            return;
        }


        detectedTransforms.Remove(other.transform);

        closestTransform = GetClosestTransform();
    }
}
