/*
 * Disables and re-enables the linked UIPanel on click, rerunning its NGUI enable logic.
 */
using UnityEngine;

public class UIRefresh : MonoBehaviour {
    public UIPanel panel;

    void OnClick() {
        panel.enabled = false;
        panel.enabled = true;
    }
}
