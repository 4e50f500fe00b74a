/*
 * Advances the tutorial once, after tap 0 from InputManager has been held for `duration` seconds;
 * a release resets the count.
 */
using UnityEngine;

public class NextStepHold : MonoBehaviour
{

    public float duration = 5;
    public int step = -1;
    float counter = 0;
   
    /// <summary>
    /// Stays false until a frame without a press is seen, so a press already held when the
    /// component starts never counts.
    /// </summary>
    bool wasUp = false;
    bool used = false;
    void Update()
    {
        Tap tap1 = InputManager.getTap(0);

        if (!tap1.press)
            wasUp = true;

        if ( tap1.press &&  wasUp )
        {
            counter += Time.deltaTime;
            if (counter >= duration && !used)
            {
                used = true;
                TutorialManager.Singleton.nextStep(step);
            }
        }
        else
            counter = 0;


    }

}
