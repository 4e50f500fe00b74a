/*
 * Shows a fading, growing message when XP crosses a powerup threshold. On the first LateUpdate
 * after TopPanel exists, it subscribes once to XpGained. Each report shows the gain text of the
 * first trigger whose level lies above the previous value and at or below the new one, then stores
 * the new value. Update counts the timer down, fading alpha from 1 to 0 and growing scale from
 * minScale to maxScale.
 */
using UnityEngine;
using System.Collections.Generic;

public class XpPowerups : MonoBehaviour {

    [System.Serializable]
    public class PowerupTrigger {
        public PowerupType powerup;
        public int levelValue = 0;
        public string gainText = "Nitro!";
        [HideInInspector]
        public int nitroLevel = 4;
    }
    public enum PowerupType {
        Nitro
    };

    [HideInInspector]
    public PowerupTrigger availablePowerup;
    public string nitroText = "SUPER NITRO!";

    public UILabel label;
    public UIPanel scaling;
        
    public float minScale = 0.5f;
    public float maxScale = 4;
    public float displayTime = 2f;

    public List<PowerupTrigger> powerups = new List<PowerupTrigger>();

    private float timer = 0f;
    private int prevLevel = 0;

    private bool connected = false;

    public static XpPowerups Singleton {
        get;
        private set;
    }
    void Start () {
        if (Singleton == null) {
            Singleton = this;    
        }
    }

    public void ShowMessage (string message) {
        label.text = message.ToUpper ();
        timer = displayTime;
    }
    void LateUpdate () {
        if (!connected && TopPanel.Singleton) {
            connected = true;
            TopPanel.Singleton.XpGained += XpGained;
        }
    }
    void XpGained (int value) {
        foreach (PowerupTrigger pu in powerups) {
            // Example: with the previous value at 90 and the new one at 120, triggers at 100 and
            // 110 show only the 100 text, because list order decides and the loop stops at the
            // first match.
            if (pu.levelValue > prevLevel && pu.levelValue <= value) {
                ShowMessage (pu.gainText);
                break;
            }
        }
        prevLevel = value;
    }

    void Update () {
        if (timer > 0f) {
            timer -= Time.deltaTime;
            // Example: with displayTime 2 and 0.5 s left, progress is 0.75, giving alpha 0.25 and,
            // with the default limits, scale 3.125.
            scaling.alpha = Mathf.Lerp (1, 0, (displayTime - timer) / displayTime);
            float scale = Mathf.Lerp (minScale, maxScale, (displayTime - timer) / displayTime);
            scaling.transform.localScale = new Vector3 (scale, scale, 1);
        } else {
            scaling.alpha = 0;
        }
    }
}
