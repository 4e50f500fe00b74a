/*
 * Has the interface settings recompute control positions whenever the nitro button is enabled.
 */
using UnityEngine;

public class NitroButton : MonoBehaviour
{
    void OnEnable()
    {
        if (GameManager.interfaceSettings != null) GameManager.interfaceSettings.setPositions();
    }
}
