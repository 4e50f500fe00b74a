/*
 * Plays a race-finish effect once: on the first race-end event it plays audio, enables lens flares
 * and starts the particle systems. If triggerFullScreenEffect is set and the main camera has a
 * radial blur, it also enables the blur and shows the extra objects. A coroutine then waits
 * duration seconds, fades the flares and switches the flares and blur off. The listener is added
 * in OnEnable and removed in OnDisable.
 */
using UnityEngine;
using System.Collections;

public class RaceFinishFXTrigger : MonoBehaviour
{
    public float duration = 0.5f;
    public FMODAudioPlayOneShot audio;
    public LensFlare[] lensFlares;
    public GameObject[] Objects;
    public ParticleSystem[] particleSystems;
    public bool triggerFullScreenEffect = true;
    private CC_RadialBlur _cameraEffect;
    private bool activated;

    void Awake()
    {
        // Flares and objects start hidden so they only appear when the race ends.
        setLightsActive(false);
        setObjectsActive(false);
    }

    void setLightsActive(bool value)
    {
        for (int i = 0; i < lensFlares.Length; i++)
        {
            if (lensFlares[i] != null)
            lensFlares[i].enabled = value;
        }
    }

    void setObjectsActive(bool value)
    {
        for (int i = 0; i < Objects.Length; i++)
        {
            if (Objects[i] != null)
            Objects[i].SetActive(value);
        }
    }


    void setLightsBrightness(float value)
    {
        for (int i = 0; i < lensFlares.Length; i++)
        {
            if (lensFlares[i] != null)
            lensFlares[i].brightness = value;
        }
    }

    void OnEnable()
    {
        Events.instance.AddListener<OnRaceEndEvent>(OnRaceEnd);
    }

    void OnDisable()
    {
        Events.instance.RemoveListener<OnRaceEndEvent>(OnRaceEnd);
    }

    void OnRaceEnd(OnRaceEndEvent e)
    {
        // activated is never cleared, so every later race-end event is ignored.
        if (!activated)
        {
            if (audio != null)
                audio.play();
            setLightsActive(true);
            activated = true;

            foreach (ParticleSystem p in particleSystems)
            {
                p.Play();
            }

            if (triggerFullScreenEffect)
            {
                _cameraEffect = Camera.main.gameObject.GetComponent<CC_RadialBlur>();
                

                if (_cameraEffect != null)
                {
                    _cameraEffect.enabled = true;
                    // The objects are shown only when the blur component was found.
                    setObjectsActive(true);
                    StartCoroutine(disableCameraEffect());
                }
            }
        }
    }

    IEnumerator disableCameraEffect()
    {
        yield return new WaitForSeconds(duration);
        // Brightness drops by deltaTime each frame, so the fade lasts about 0.9 seconds. At 60 fps
        // that is roughly 54 frames.
        float brightness = 0.9f;
        while (brightness > 0)
        {
            yield return new WaitForEndOfFrame();

            brightness -= Time.deltaTime;
            setLightsBrightness(brightness);
        }

        setLightsActive(false);

        // This line is only reached when the blur was found, because the coroutine is started only
        // inside that null check.
        _cameraEffect.enabled = false;
    }
}
