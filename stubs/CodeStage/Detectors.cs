// Stand-in for the CodeStage Anti-Cheat Toolkit's detectors (CodeStage.AntiCheat.Detectors). A scene wires
// their detectionEvent to AntiCheatManager's handlers. They report only what they detect:
// ObscuredCheatingDetector fires when an obscured value no longer matches its plain honeypot copy;
// SpeedHackDetector never fires, as the stand-in's clock is advanced only by its own frame driver.
using UnityEngine;
using UnityEngine.Events;

namespace CodeStage.AntiCheat.Detectors
{
    public class ObscuredCheatingDetector : MonoBehaviour
    {
        public UnityEvent detectionEvent = new UnityEvent();

        private static ObscuredCheatingDetector running;

        private void OnEnable() { running = this; }

        private void OnDisable() { if (ReferenceEquals(running, this)) running = null; }

        internal static void ReportCheat()
        {
            ObscuredCheatingDetector detector = running;
            if (detector == null) return;
            running = null; // one report per detection run, as the toolkit stops after detecting
            detector.detectionEvent.Invoke();
        }
    }

    public class SpeedHackDetector : MonoBehaviour
    {
        public UnityEvent detectionEvent = new UnityEvent();
    }
}
