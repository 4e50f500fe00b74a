/*
 * Lap counter label with a static handle to the first instance; setLapInfo fills the format, so 2
 * and 5 give Lap: 2/5.
 */
using UnityEngine;

public class LapInfo : MonoBehaviour {

    public UILabel label;
    public string format = "Lap: {0}/{1}";

    public static LapInfo Singleton {
        get;
        private set;
    }

    private void Awake () {
        if (Singleton == null) {
            Singleton = this;    
        }
    }
    public void setLapInfo (int currentLap, int totalLaps) {
        label.text = string.Format (format, currentLap, totalLaps);
    }
}
