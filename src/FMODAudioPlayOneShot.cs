using UnityEngine;

/// <summary>
/// Plays an FMOD event once at this object's position: by itself as its trigger says, or when play() is
/// called (callers set trigger None first). Silent while sound effects are off or muted (FMODManager).
/// </summary>
public class FMODAudioPlayOneShot : MonoBehaviour
{
	public enum Trigger { None, Start, OnEnable }

	public Trigger trigger = Trigger.Start;
	public string eventName = string.Empty;

	private FMOD.Studio.EventInstance instance;

	void Start()
	{
		if (trigger == Trigger.Start) play();
	}

	void OnEnable()
	{
		if (trigger == Trigger.OnEnable) play();
	}

	public bool isPlaying
	{
		get
		{
			if (instance == null) return false;
			FMOD.Studio.PLAYBACK_STATE state;
			instance.getPlaybackState(out state);
			return state == FMOD.Studio.PLAYBACK_STATE.PLAYING;
		}
	}

	public void play()
	{
		if (eventName == string.Empty || !FMODManager.IsSFXEnabled || FMODManager.Mute || FMODManager.SFXMute) return;

		instance = FMOD_StudioSystem.instance.GetEvent(eventName);
		FMOD.Studio.UnityUtil.ERRCHECK(instance.set3DAttributes(FMOD.Studio.UnityUtil.to3DAttributes(transform.position)));
		FMOD.Studio.UnityUtil.ERRCHECK(instance.start());
		FMOD.Studio.UnityUtil.ERRCHECK(instance.release());
	}
}
