/*
 * Holds sound state shared across the game. A sound-enabled flag kept in ObscuredPrefs pauses or
 * resumes the AudioListener, and a Mute flag is set while a Fuse ad is showing. The component
 * registers itself as Singleton in Awake and copies the target camera's position and facing every
 * frame.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class FMODManager : MonoBehaviour
{
    public static FMODManager Singleton { get; private set; }

    private static bool _isSFXEnabled;
    public static bool IsSFXEnabled
    {
        // Reads prefs on every access, with a default of 1, meaning enabled.
        get { return (ObscuredPrefs.GetInt("SoundEnabled", 1) == 1 ? true : false); }
        set
        {
            _isSFXEnabled = value;
            ObscuredPrefs.SetInt("SoundEnabled", (_isSFXEnabled == false ? 0 : 1));
            // Pausing the AudioListener silences Unity audio as soon as the flag changes.
            AudioListener.pause = !value;
        }
    }

    public static bool Mute = false;
    public static bool SFXMute;
    
    Transform target;

    void Awake()
    {
        Singleton = this;
        // Needs a camera tagged MainCamera when Awake runs; setTarget can change the target later.
        setTarget(Camera.main.transform);
        SFXMute = false;
        AudioListener.pause = !IsSFXEnabled;
    }

    public void setTarget(Transform _target)
    {
        target = _target;
    }

    void Update()
    {
        if (target != null)
        {
            transform.position = target.position;
            transform.forward = target.forward;
        }
    }

    void OnEnable()
    {
        Events.instance.AddListener<FuseAdWillCloseEvent>(OnFuseAdClose);
        Events.instance.AddListener<FuseAdDidShowEvent>(OnFuseAdShow);
    }

    void OnDisable()
    {
        Events.instance.RemoveListener<FuseAdWillCloseEvent>(OnFuseAdClose);
        Events.instance.RemoveListener<FuseAdDidShowEvent>(OnFuseAdShow);
    }

    public void OnFuseAdShow(FuseAdDidShowEvent e)
    {
        Mute = true;
    }

    public void OnFuseAdClose(FuseAdWillCloseEvent e)
    {
        Mute = false;
    }

}
