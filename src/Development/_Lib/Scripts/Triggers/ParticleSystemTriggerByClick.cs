/*
 * On click, plays the particle system when it is active and not already playing. Update clears
 * _playing once playback ends, and triggerOnce blocks any further clicks after the first.
 */
using UnityEngine;

public class ParticleSystemTriggerByClick : MonoBehaviour {

	public ParticleSystem particleSystem;
	
	public bool active = true;
	public bool triggerOnce = true;
	
	private bool _playing;	
	
	
	void OnClick()
	{
		Debug.LogError("Click");
		if(active && !_playing)
		{
			particleSystem.Play();
			// _playing is set only if Play really started playback. Otherwise the next click can
			// try again, unless triggerOnce deactivates first.
			if(particleSystem.isPlaying)
			{
				_playing = true;
			}
			if(triggerOnce)
			{
				active= false;
			}
		}
	}
	
	void Update()
	{
		if(_playing)
		{
			_playing = particleSystem.isPlaying;
		}
	}
}
