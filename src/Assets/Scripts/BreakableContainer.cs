/*
 * Groups the BreakableObject components under this object, passes their touch notices outward and
 * reports the first break of the group. Start subscribes to each child's events and counts the
 * children. Each removed child bumps a counter. Once every child is gone in Cruise mode, and
 * respawn is allowed, a coroutine waits respawnTime. It then polls every 0.1 s until the player's
 * car is beyond playerOutsideRange, and resets all children.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BreakableContainer : MonoBehaviour
{

    public delegate void DestroyEvent();
    public event DestroyEvent BreakableDestroyed;
    public event DestroyEvent BreakableTouched;

    public bool canRespawn = true;
    float respawnTimer = 0.0f;
    public float respawnTime = 3.0f;
    bool respawn = false;
    int childCount = 0;
    int deactivatedChildrenCount = 0;

    float playerOutsideRange = 100.0f;

    /// <summary>
    /// Starts true and is cleared in Start and respawnNow, so BreakableDestroyed fires once per
    /// cycle. It is set only when a listener was actually called.
    /// </summary>
    bool destroyEventTriggered = true;

    List<BreakableObject> breakableObjects = new List<BreakableObject>();

    void Start()
    {
        foreach (BreakableObject o in transform.GetComponentsInChildren<BreakableObject>())
        {
            o.ObjectRemoved += ChildCleanup;
            o.ObjectTouched += o_ObjectTouched;
            childCount++;
            breakableObjects.Add(o);
        }
        destroyEventTriggered = false;
    }
    private void o_ObjectTouched()
    {
        if (BreakableTouched != null)
        {
            BreakableTouched();
        }
    }
    void ChildCleanup(GameObject o)
    {
        deactivatedChildrenCount++;

        if (!destroyEventTriggered)
        {
            if (BreakableDestroyed != null)
            {
                BreakableDestroyed();
                destroyEventTriggered = true;
            }
        }

        // With 3 children, the third removal resets the counter and starts the coroutine, so the
        // next cycle counts from zero.
        if (deactivatedChildrenCount == childCount && GameManager.getMode() == GameManager.Mode.Cruise && canRespawn)
        {
            deactivatedChildrenCount = 0;
            respawn = true;
            StartCoroutine(IE_Respawn());
        }
    }
    IEnumerator IE_Respawn()
    {
        yield return new WaitForSeconds(respawnTime);
        // The loop runs at most 1001 times, about 100 s of polling. If the player never leaves
        // range, the coroutine ends without respawning.
        for (int x = 0; x <= 1000; x++)
        {
            if (isPlayerOutsideOfTheRange)
            {
                respawnNow();
                respawn = false;
                respawnTimer = 0.0f;
                yield break;
            }
            else
            {
                yield return new WaitForSeconds(0.1f);
            }
        }
    }
    public void respawnNow()
    {
        foreach (BreakableObject bo in breakableObjects)
        {
            bo.resPawn();
        }
        destroyEventTriggered = false;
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
}
