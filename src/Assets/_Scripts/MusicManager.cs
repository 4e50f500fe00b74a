using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Handles sound and music, you can get the sound volumes here.
/// </summary>
public class MusicManager : MonoBehaviour
{
    /// <summary>
    /// Saved key for the music setting. A stored 0 means no choice was made yet, and -1 means off.
    /// </summary>
    string musicEnabled = "MusicEnabled";
    /// <summary>
    /// The singleton.
    /// </summary>
    public static MusicManager Singleton { get; private set; }
    void Awake()
	{
        Singleton = this;
        GetComponent<AudioSource>().ignoreListenerPause = true;
        GetComponent<AudioSource>().playOnAwake = false;
        // Mute follows the saved setting before Start calls play, so disabled music stays silent.
        GetComponent<AudioSource>().mute = (!isOn);
    }

	// Use this for initialization
	void Start ()
	{
        play();
	}
	
	/// <summary>
	/// Play this instance.
	/// </summary>
	public void play() {
        if (isOn)
        {
            AudioListener.volume = 1;
            GetComponent<AudioSource>().Play();
        }
	}

	public bool isOn
	{
		get{
            // A 0 (nothing saved yet) is replaced with 1, so music defaults to on.
            if (ObscuredPrefs.GetInt(musicEnabled) == 0)
                isOn = true;
			
			if(ObscuredPrefs.GetInt(musicEnabled) == 1)
				return true;
			else
				return false;
		}
		set{
			// Off is stored as -1 rather than 0, which keeps it apart from the unset value.
			int value1 = (value == false ?  -1 : 1 );
			ObscuredPrefs.SetInt(musicEnabled , value1);
			GetComponent<AudioSource>().mute = (isOn == false);
            play();
		}
	}
}
