/*
 * Advances the tutorial once, on the first frame the player's car is closer than `range` units to
 * this object.
 */
using UnityEngine;

public class NextStepVisible : MonoBehaviour
{

    public Renderer carModel;
    public int step = -1;
    bool used = false;
    public float range = 20;
    void Update()
    {
        if (!used && isPlayerInRange)
        {
            used = true;
            TutorialManager.Singleton.nextStep(step);
        }
    }

    /// <summary>
    /// Returns false while GameManager, the player or its car is missing, so the check waits
    /// instead of throwing.
    /// </summary>
    bool isPlayerInRange
    {
        get {
            if (GameManager.Singleton != null 
                && GameManager.Player != null
                && GameManager.Player.car != null
                && Vector3.Distance(transform.position, GameManager.Player.car.transform.position) < range)
                    return true;
                return false;
        }
    }

}
