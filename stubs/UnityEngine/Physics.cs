// Stand-in for Unity: physics types. Plain holders of what the scripts set and read; nothing is simulated,
// Physics.Raycast hits nothing, and Physics.OverlapSphere answers the active colliders whose object lies within
// its radius. Where a job needs a trigger or a collision, the caller invokes the script's handler.
using System;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }
    public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }
    public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic }
    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32,
        FreezeRotationZ = 64, FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
    }
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    public partial class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity, centerOfMass, inertiaTensor;
        public float mass = 1f, drag, angularDrag = 0.05f, maxAngularVelocity = 7f, sleepThreshold = 0.005f;
        public bool isKinematic, useGravity = true, detectCollisions = true, freezeRotation;
        public RigidbodyConstraints constraints;
        public RigidbodyInterpolation interpolation;
        public CollisionDetectionMode collisionDetectionMode;
        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
        public Vector3 worldCenterOfMass { get { return transform.TransformPoint(centerOfMass); } }
        public void AddForce(Vector3 f) { AddForce(f, ForceMode.Force); }
        public void AddForce(Vector3 f, ForceMode mode)
        {
            if (isKinematic) return;
            switch (mode)
            {
                case ForceMode.Impulse: velocity += f / mass; break;
                case ForceMode.VelocityChange: velocity += f; break;
                case ForceMode.Acceleration: velocity += f * Time.fixedDeltaTime; break;
                default: velocity += f / mass * Time.fixedDeltaTime; break;
            }
        }
        public void AddForce(float x, float y, float z) { AddForce(new Vector3(x, y, z)); }
        public void AddExplosionForce(float force, Vector3 position, float radius) { }
        public void AddExplosionForce(float force, Vector3 position, float radius, float upwards) { }
        public void AddExplosionForce(float force, Vector3 position, float radius, float upwards, ForceMode mode) { }
        public void Sleep() { velocity = angularVelocity = Vector3.zero; }
    }

    public partial class PhysicMaterial : Object
    {
        public float dynamicFriction = 0.6f, staticFriction = 0.6f, bounciness;
    }

    public partial class Collider : Component
    {
        bool on = true;
        public bool enabled { get { return on; } set { on = value; } }
        public bool isTrigger;
        public PhysicMaterial material, sharedMaterial;
        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
        public bool Raycast(Ray ray, out RaycastHit hit, float maxDistance) { hit = new RaycastHit(); return false; }
    }
    public partial class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;
        public override Bounds bounds { get { return new Bounds(transform.TransformPoint(center), Vector3.Scale(size, transform.lossyScale)); } }
    }
    public partial class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
    }
    public partial class MeshCollider : Collider { public Mesh sharedMesh; public bool convex; }

    public partial struct WheelHit { public Vector3 point, normal, forwardDir, sidewaysDir; public float force, forwardSlip, sidewaysSlip; public Collider collider; }
    public partial struct WheelFrictionCurve { public float extremumSlip, extremumValue, asymptoteSlip, asymptoteValue, stiffness; }
    public partial struct JointSpring { public float spring, damper, targetPosition; }
    public partial class WheelCollider : Collider
    {
        public float radius = 0.5f, suspensionDistance = 0.3f, mass = 20f, motorTorque, brakeTorque, steerAngle, wheelDampingRate = 0.25f, forceAppPointDistance;
        public Vector3 center;
        public WheelFrictionCurve forwardFriction, sidewaysFriction;
        public JointSpring suspensionSpring;
        public float rpm { get { return 0f; } }
        public bool isGrounded { get { return false; } }
    }

    public partial struct JointLimits { public float min, max, bounciness, bounceMinVelocity, contactDistance; }
    public partial struct JointMotor { public float targetVelocity, force; public bool freeSpin; }
    public partial class Joint : Component
    {
        public Rigidbody connectedBody;
        public Vector3 anchor, axis = Vector3.right, connectedAnchor;
        public float breakForce = Mathf.Infinity, breakTorque = Mathf.Infinity;
    }
    public partial class HingeJoint : Joint
    {
        public JointLimits limits;
        public JointSpring spring;
        public JointMotor motor;
        public bool useLimits, useSpring, useMotor;
        public float angle { get { return 0f; } }
        public float velocity { get { return 0f; } }
    }

    public partial struct RaycastHit
    {
        public Vector3 point, normal, barycentricCoordinate;
        public float distance;
        public Collider collider;
        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
        public Vector2 textureCoord;
        public int triangleIndex;
    }
    public partial struct ContactPoint { public Vector3 point, normal; public Collider thisCollider, otherCollider; public float separation; }

    /// <summary>What a collision callback receives; the caller that plays the engine's part fills it.</summary>
    public partial class Collision
    {
        public Collider collider;
        public Vector3 relativeVelocity;
        public ContactPoint[] contacts = new ContactPoint[0];
        public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
        public Vector3 impulse;
    }

    public static partial class Physics
    {
        public const int DefaultRaycastLayers = -5;
        public const int AllLayers = -1;
        public const int IgnoreRaycastLayer = 4;
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        public static bool Raycast(Vector3 origin, Vector3 direction) { return false; }
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance) { return false; }
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask) { return false; }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit) { hit = new RaycastHit(); return false; }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance) { hit = new RaycastHit(); return false; }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask) { hit = new RaycastHit(); return false; }
        public static bool Raycast(Ray ray) { return false; }
        public static bool Raycast(Ray ray, float maxDistance) { return false; }
        public static bool Raycast(Ray ray, out RaycastHit hit) { hit = new RaycastHit(); return false; }
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance) { hit = new RaycastHit(); return false; }
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask) { hit = new RaycastHit(); return false; }
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) { return new RaycastHit[0]; }
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) { return new RaycastHit[0]; }
        public static bool Linecast(Vector3 start, Vector3 end) { return false; }
        public static bool Linecast(Vector3 start, Vector3 end, int layerMask) { return false; }
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hit) { hit = new RaycastHit(); return false; }
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hit, int layerMask) { hit = new RaycastHit(); return false; }
        public static bool CheckSphere(Vector3 position, float radius) { return false; }
        public static bool CheckSphere(Vector3 position, float radius, int layerMask) { return false; }
        public static Collider[] OverlapSphere(Vector3 position, float radius) { return OverlapSphere(position, radius, AllLayers); }
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            return Array.FindAll(Object.FindObjectsOfType<Collider>(), c => c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0 && (c.transform.position - position).magnitude <= radius);
        }
        public static void IgnoreCollision(Collider a, Collider b) { }
        public static void IgnoreCollision(Collider a, Collider b, bool ignore) { }
    }
}
