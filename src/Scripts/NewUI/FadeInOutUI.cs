/*
 * Fades a UIPanel in or out at speed alpha units per second. fadeIn or fadeOut snaps the alpha to
 * the start value, and Update moves it each frame until it reaches the target. With speed 5 a full
 * fade takes about 0.2 seconds.
 */
using UnityEngine;

public class FadeInOutUI : MonoBehaviour 
{
    public UIPanel uiPanel;

    public float alpha
    {
        get { return uiPanel.alpha; }
        set { uiPanel.alpha = value; }
    }

    public float fadeTo;
    public float speed = 5f;
    public bool isDone = true;

    public void fadeIn()
    {
        uiPanel.alpha = 0;
        fadeTo = 1;
        isDone = false;
    }

    public void fadeOut()
    {
        uiPanel.alpha = 1;
        fadeTo = 0;
        isDone = false;
    }
    
    void Update()
    {
        if (isDone) return;

        // Only targets of exactly 1 or 0 are acted on, and isDone is set only when the alpha reads
        // exactly that value.
        if (fadeTo == 1)
        {
            uiPanel.alpha += Time.deltaTime * speed;
            if (uiPanel.alpha == 1)
                isDone = true;
        }
        if(fadeTo == 0)
        {
            uiPanel.alpha -= Time.deltaTime * speed;
            if (uiPanel.alpha == 0)
                isDone = true;
        }
        
    }
}
