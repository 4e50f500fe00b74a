/*
 * Keeps the first instance's object alive across scene loads, destroys later copies, and fades
 * global volume up to 0.5.
 */
using UnityEngine;

public class DontDestroyObjectOnLoad : MonoBehaviour
{
    public static bool IsCreated = false;

    void Awake()
    {
        if (!IsCreated)
        {
            DontDestroyOnLoad(this.gameObject);
            IsCreated = true;
        }
        else
        {
            Destroy(this.gameObject);
        }
    }

    void Update()
    {
        // Volume rises one unit per second, so from 0 it reaches the 0.5 cap after half a second.
        AudioListener.volume = Mathf.Clamp(AudioListener.volume + Time.deltaTime, 0, 0.5f);
    }
}
