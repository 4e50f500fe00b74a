/*
 * Makes a physics object break when hit by a CrashHandler object or another breakable. A strong
 * enough hit applies damage and may give the player XP once. It then explodes, spawns a wreck, or
 * both, before the object is destroyed or hidden for reuse. Start saves the poses of this object
 * and its rigidbody children, and pre-spawns a stopped explosion effect. Hidden objects raise
 * ObjectRemoved and come back through resPawn, which restores poses and health. Wreck pieces are
 * breakables set up to fly outward and be destroyed for good.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BreakableObject : MGBaseClass
{
    /// <summary>
    /// Holds a world pose for a transform. Constructing it with a transform captures the pose at
    /// once, and reset writes it back.
    /// </summary>
    public class ObjectStartPosition
    {

        public ObjectStartPosition()
        {

        }
        public ObjectStartPosition(Transform tr)
        {
            transform = tr;
            init();
        }
        public Transform transform;
        public Vector3 position;
        public Quaternion rotation;

        public void init()
        {
            position = transform.position;
            rotation = transform.rotation;
        }
        public void reset()
        {
            transform.position = position;
            transform.rotation = rotation;
        }
    }

    public delegate void CleanupEvent(GameObject o);

    public delegate void CollisionEvent();

    public event CleanupEvent ObjectRemoved;
    public event CollisionEvent ObjectTouched;

    /// <summary>
    /// Set by a qualifying hit and cleared by init. While set, a second hit cannot start another
    /// breakdown.
    /// </summary>
    bool cleanupNeeded;

    public enum Type
    {
        OnlyExplosion,
        OnlyWrack,
        ExplosionAndWrack,
        None
    }

    public Type type = Type.None;

    public bool cleanUpByStart = false;
    public bool sleepByStart = true;
    public bool randomDirection = false;
    public bool applayByInitForce = false;
    public bool destroyPermanently = false;

    public float health = 100.0f;
    float _currentHealth = 100.0f;

    float currentHealth 
    { 
        get 
        {
            return _currentHealth;
        }
        set
        { 
            _currentHealth = value; 
            if(smoke)
            {
                // Emission grows as health falls. With health 100 and current 25 this gives 0.75,
                // and full health gives 0.
                smoke.emissionStrength = (1.0f - _currentHealth / health);
            }
        }
    }

    public float damage = 100.0f;
    public float minCollisionImpact = 1.0f;

    public GameObject explosionPrefab;
    public float wreckImpactForce = 8.0f;
    public float wreckRefrectionForce = 5.0f;

    Vector3 _refrectionDirection = Vector3.zero;
    /// <summary>
    /// wreckController sets this on spawned pieces to the normalized sum of contact normals. The
    /// launch adds wreckRefrectionForce along it.
    /// </summary>
    public Vector3 refrectionDirection
    {
        get
        {
            return _refrectionDirection;
        }
        set
        {
            _refrectionDirection = value;
        }
    }

    public Vector3 forceDirection = new Vector3(0, 1, 0);
    public Vector3 angularVelocity = new Vector3(0, 0, 0);

    bool isXPEarned = false;

    public GameObject wreckPrefab;
    public float extraGravity = 0.0f;
    public float playerOutsideRange = 100.0f;

    public float breakableLifetime = 5.0f;
    float lifeTimer = 0;

    public bool canEarnXP = true;
    public int earnXP = 5;

    List<ObjectStartPosition> childrenStartPositions = new List<ObjectStartPosition>();


    SmokeController _smoke;
    SmokeController smoke
    {
        get
        {
            return _smoke;
        }
    }

    /// <summary>
    /// Blocks all collision handling after the first qualifying hit. Only resPawn clears it; init
    /// does not.
    /// </summary>
    private bool executed = false;

    ParticleSystem explosionParticleSystem;
    public bool unParent = false;
    void Start()
    {
        if (explosionPrefab != null)
        {
            // One effect per object is made up front, stopped, and has its sound trigger disabled.
            // It plays only when checkForExplosion asks and is reused on every break.
            explosionParticleSystem = ((GameObject)Instantiate(explosionPrefab, transform.position, transform.rotation)).GetComponent<ParticleSystem>();
            if (explosionParticleSystem != null)
            {
                explosionParticleSystem.Stop();
                FMODAudioPlayOneShot gfmods = explosionParticleSystem.GetComponent<FMODAudioPlayOneShot>();
                if (gfmods != null)
                {
                    gfmods.trigger = FMODAudioPlayOneShot.Trigger.None;
                }
            }
        }
        if(unParent)
        {
            transform.parent = null;
        }

        _smoke = transform.GetComponent<SmokeController>();

        // init runs before poses are saved. The root pose goes first, then every Rigidbody found
        // by GetComponentsInChildren, which includes one on this object itself.
        init();
        childrenStartPositions.Add(new ObjectStartPosition(transform));

        Rigidbody[] list = gameObject.GetComponentsInChildren<Rigidbody>();
        foreach (Rigidbody b in list)
        {
            childrenStartPositions.Add(new ObjectStartPosition(b.transform));
        }

        if (sleepByStart)
        {
            m_rigidbody.Sleep();
        }

        if (applayByInitForce)
        {
            Vector3 fdir = forceDirection;
            if (randomDirection)
            {
                fdir = new Vector3(Random.Range(-1f, 1f), Random.Range(0f, 1f), Random.Range(-1f, 1f));
            }
            // Doubling fdir does not change its normalized direction. For example, forceDirection
            // (0,1,0), wreckImpactForce 8 and a reflection direction (1,0,0) at 5 give velocity
            // (5,8,0).
            m_rigidbody.velocity = (fdir + fdir).normalized * wreckImpactForce + _refrectionDirection * wreckRefrectionForce;
            m_rigidbody.angularVelocity += angularVelocity;
        }

        // With cleanUpByStart the object expires on its own after breakableLifetime, without
        // needing a hit.
        cleanupNeeded = cleanUpByStart;
        executed = false;
        if (cleanupNeeded)
        {
            StartCoroutine(IE_CleanUp());
        }
    }

    /// <summary>
    /// Runs on every activation, including resPawn's SetActive and, on first activation, before
    /// Start. It resets health and physics and launches again if configured.
    /// </summary>
    void OnEnable()
    {
        init();
        if (applayByInitForce)
        {
            Vector3 fdir = forceDirection;
            if (randomDirection)
            {
                fdir = new Vector3(Random.Range(-1f, 1f), Random.Range(0f, 1f), Random.Range(-1f, 1f));
            }
            m_rigidbody.velocity = (fdir + fdir).normalized * wreckImpactForce + _refrectionDirection * wreckRefrectionForce;
            m_rigidbody.angularVelocity += angularVelocity;
        }
    }

    /// <summary>
    /// Clears isXPEarned too, so a respawned object can give XP again. Sleeping is applied only
    /// with sleepByStart.
    /// </summary>
    void init()
    {
        currentHealth = health;
        cleanupNeeded = false;
        lifeTimer = 0;
        if (sleepByStart)
        {
            m_rigidbody.velocity = Vector3.zero;
            m_rigidbody.angularVelocity = Vector3.zero;
            m_rigidbody.sleepThreshold = 0.5f;
            m_rigidbody.Sleep();
        }
        isXPEarned = false;
    }
    void resetPositions()
    {
        foreach (ObjectStartPosition b in childrenStartPositions)
        {
            b.reset();
        }
        init();
    }

    /// <summary>
    /// True only when the player car exists, the mode is Cruise or Race, and the car is farther
    /// than playerOutsideRange.
    /// </summary>
    bool isPlayerOutsideOfTheRange
    {
        get
        {
            if (GameManager.Singleton != null && GameManager.Player != null && GameManager.Player.car != null)
            {
                if (GameManager.getMode() == GameManager.Mode.Cruise && Vector3.Distance(transform.position, GameManager.Player.car.transform.position) > playerOutsideRange)
                {
                    return true;
                }
                else if (GameManager.getMode() == GameManager.Mode.Race && Vector3.Distance(transform.position, GameManager.Player.car.transform.position) > playerOutsideRange)
                {
                    return true;
                }
            }
            return false;
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        if (type == Type.None || executed)
        {
            return;
        }

        CrashHandler crashHandler = collision.gameObject.GetComponent<CrashHandler>();
        BreakableObject breakableObject = collision.gameObject.GetComponent<BreakableObject>();

        if (crashHandler != null || breakableObject != null)
        {          
            if (currentHealth > 0)
            {
                if (collision.contacts.Length > 0)
                {
                    // From here on the hitting collider and all of this object's colliders ignore
                    // each other, even if the impact proves too weak to break it.
                    Collider[] cl = GetComponentsInChildren<Collider>();
                    for (int i = 0; i < cl.Length; i++)
                    {
                        Physics.IgnoreCollision(collision.collider, cl[i]);
                    }
                    // relativeVelocity magnitude is the closing speed. With minCollisionImpact 1,
                    // a hit at 0.8 does nothing more, and the collision stays disabled.
                    float currentImpact = collision.relativeVelocity.magnitude;                    
                    if (currentImpact > minCollisionImpact && !cleanupNeeded)
                    {
                        cleanupNeeded = true;
                        executed = true;

                        if (ObjectTouched != null)
                        {
                            ObjectTouched();
                        }

                        // Clamped to [0, health]. With the defaults of damage 100 and health 100,
                        // one hit takes health to 0.
                        currentHealth = Mathf.Clamp(currentHealth - damage, 0, health);

                        if (currentHealth == 0 && gameObject.GetComponent<BreakableCar>() != null)
                        {
                            Events.instance.Raise(new CarDestroyedEvent(gameObject, collision.gameObject));
                        }

                        // XP is given once per life and only when the hitter is the player's car.
                        if (canEarnXP && !isXPEarned && earnXP > 0 && crashHandler != null && crashHandler.gameObject == GameManager.Player.car.gameObject)
                        {
                            isXPEarned = true;
                            TopPanel.Singleton.settings.ui.level.addXP(earnXP, true);                            
                        }

                        action(collision);
                        // Stays true only if destroySelf did not hide the object, because hiding
                        // calls init. For example, damage 40 on health 100 leaves 60, and the
                        // cleanup coroutine removes it later.
                        if (cleanupNeeded)
                        {
                            StartCoroutine(IE_CleanUp());
                        }
                    }
                }
            }
        }
    }

    void action(Collision collision)
    {
        // Wreck and explosion each check for zero health, and so does destroySelf. A hit that
        // leaves health above 0 therefore changes nothing here.
        switch (type)
        {

            case Type.None:
                break;
            case Type.OnlyExplosion:
                checkForExplosion();
                destroySelf();
                break;
            case Type.OnlyWrack:
                wreckController(collision);
                destroySelf();
                break;

            case Type.ExplosionAndWrack:
                wreckController(collision);
                checkForExplosion();
                destroySelf();
                break;
            default:
                break;

        }
    }

    /// <summary>
    /// Each frame adds downward velocity of extraGravity times deltaTime and advances lifeTimer
    /// until breakableLifetime passes. Health is then forced to 0 so destroySelf removes the
    /// object. The loop is capped at 100000 frames.
    /// </summary>
    IEnumerator IE_CleanUp()
    {
        for (int i = 0; i < 100000; i++)
        {
            if (lifeTimer < breakableLifetime)
            {
                m_rigidbody.velocity += - Vector3.up * extraGravity * Time.deltaTime;
                lifeTimer += Time.deltaTime;
                yield return null;
            }
            else
            {
                break;
            }
        }
        yield return new WaitForEndOfFrame();
        currentHealth = 0;
        destroySelf();
        if (smoke)
        {
            smoke.reset();            
        }
    }
    /// <summary>
    /// Reactivating triggers OnEnable first, then poses are restored and init runs. Clearing
    /// executed lets collisions break the object again.
    /// </summary>
    public void resPawn()
    {
        gameObject.SetActive(true);
        resetPositions();
        executed = false;
    }
    /// <summary>
    /// Does nothing while health is above 0. Otherwise it destroys the object, or, for reuse,
    /// raises ObjectRemoved (counted by the container), restores poses, hides the object and resets
    /// health.
    /// </summary>
    void destroySelf()
    {
        if (currentHealth <= 0.0f)
        {
            if (destroyPermanently)
            {
                Destroy(gameObject);
            }
            else
            {
                if (ObjectRemoved != null)
                {
                    ObjectRemoved(gameObject);
                }
                resetPositions();
                gameObject.SetActive(false);
                init();
            }
        }
    }
    /// <summary>
    /// Moves the shared pre-spawned effect to this object's current pose and replays it with its
    /// sound.
    /// </summary>
    void checkForExplosion()
    {
        if (currentHealth <= 0 && explosionParticleSystem != null)
        {
            explosionParticleSystem.Play();
            FMODAudioPlayOneShot gfmods = explosionParticleSystem.GetComponent<FMODAudioPlayOneShot>();
            explosionParticleSystem.transform.position = transform.position;
            explosionParticleSystem.transform.rotation = transform.rotation;
            if (gfmods != null)
            {
                gfmods.play();
            }
        }
    }
    /// <summary>
    /// Contact normals are summed, so (1,0,0) and (0,1,0) give about (0.71,0.71,0). The pieces'
    /// Start runs after these fields are set, so their launch uses this direction.
    /// </summary>
    void wreckController(Collision collision)
    {
        if (currentHealth <= 0.0f)
        {
            GameObject ob = (GameObject)Instantiate(wreckPrefab, transform.position, transform.rotation);
            Vector3 refraction = Vector3.zero;
            foreach (ContactPoint cp in collision.contacts)
            {
                refraction += cp.normal;
            }
            
            BreakableObject[] breakableObjects = ob.GetComponentsInChildren<BreakableObject>();
            foreach(BreakableObject bo in breakableObjects)
            {
                bo.destroyPermanently = true;
                bo.applayByInitForce = true;
                bo.refrectionDirection = refraction.normalized;
            }            
        }
    }
}
