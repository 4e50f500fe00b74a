/*
 * Detaches a separate collider object at start, then copies this object's position, rotation and
 * velocity onto it every physics step, so both move together while the collider stays unparented.
 */
using UnityEngine;

public class IgnoreCollisionImpact : MGBaseClass {
    public Transform pushObjectColliders;
    public Transform ignoreColliders;
    private Rigidbody pushObjectCollidersRigidbody;


    // Use this for initialization
    void Start () {
        pushObjectColliders.parent = null;
        pushObjectCollidersRigidbody = pushObjectColliders.GetComponent<Rigidbody>();
    }

    void FixedUpdate()
    {
        pushObjectColliders.position = ignoreColliders.position;
        pushObjectColliders.rotation = ignoreColliders.rotation;
        pushObjectCollidersRigidbody.velocity = m_rigidbody.velocity;
    }
}
