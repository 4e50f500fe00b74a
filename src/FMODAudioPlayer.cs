using UnityEngine;

/// <summary>
/// Plays a looping FMOD event at this object's position until stop() (the looping twin of
/// FMODAudioPlayOneShot). Silent while sound effects are off or muted (FMODManager).
/// </summary>
public class FMODAudioPlayer : MonoBehaviour
{
	public string eventName = string.Empty;

	private FMOD.Studio.EventInstance instance;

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

		if (instance == null) instance = FMOD_StudioSystem.instance.GetEvent(eventName);
		FMOD.Studio.UnityUtil.ERRCHECK(instance.set3DAttributes(FMOD.Studio.UnityUtil.to3DAttributes(transform.position)));
		FMOD.Studio.UnityUtil.ERRCHECK(instance.start());
	}

	public void stop()
	{
		if (instance != null) FMOD.Studio.UnityUtil.ERRCHECK(instance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE));
	}

	void OnDestroy()
	{
		if (instance == null) return;
		instance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
		instance.release();
		instance = null;
	}
}
