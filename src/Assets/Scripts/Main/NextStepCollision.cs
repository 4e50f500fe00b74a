/*
 * Advances the tutorial on every entry into this trigger by an object tagged Player, provided
 * visualModel is unset or active.
 */
using UnityEngine;

public class NextStepCollision : MonoBehaviour
{

    public GameObject visualModel;
    public int step = -1;

    void OnTriggerEnter(Collider other)
    {
        if(visualModel == null || visualModel.activeSelf) 
        {
            if (other.gameObject.tag == "Player")
            {
                TutorialManager.Singleton.nextStep(step);
            }
        }
    }
}
