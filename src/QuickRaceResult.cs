/*
 * Shows a fading race-result panel. On each enable the panel alpha drops to 0 and tweens to 1 over
 * fadeInTime, and exactly one of the win or lose messages is active.
 */
using UnityEngine;

public class QuickRaceResult : MonoBehaviour 
{
    public GameObject winMessage;
    public GameObject loseMessage;
    public bool win;

    public float fadeInTime = 2.0f;

    public void refreshUI()
    {
        NGUITools.SetActive( winMessage, win );
        NGUITools.SetActive( loseMessage, !win );
    }
    
    void OnEnable()
    {
        GetComponent<UIPanel>().alpha= 0;
        TweenAlpha.Begin( gameObject, fadeInTime, 1 );

        refreshUI();
    }
}
