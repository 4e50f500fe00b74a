/*
 * After its first click, eases a panel's alpha toward 0 every frame.
 */
using UnityEngine;

public class FadeOutUI : MonoBehaviour
{                             
    public UIPanel uiPanel;
    bool clicked = false;
    public float time = 5;

    void OnClick()
    {
        Debug.Log("click");
        clicked = true;
    }

    void Update()
    {
        if (clicked && uiPanel.alpha > 0)
        {
            // Each frame removes a deltaTime × time share of what remains. At 60 fps with time 5
            // that is about 8%, so the alpha approaches zero rather than jumping to it.
            uiPanel.alpha = Mathf.Lerp(uiPanel.alpha, 0, Time.deltaTime*time);
        }
    }
} 
