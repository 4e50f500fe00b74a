/*
 * Indexes the Inspector-listed audio sources by Name in Awake for lookup by name; play and stop do
 * nothing when the source is missing or already in that state.
 */
using System.Collections.Generic;
using UnityEngine;

public class AudioPlayer : MonoBehaviour {
	
	#region Audio
	[System.Serializable]
	public class Audio {
		public string Name;
		public AudioSource Source;

		public void play() {
			if(Source && !Source.isPlaying) {
				Source.Play();
			}
		}

		public void stop() {
			if(Source && Source.isPlaying) {
				Source.Stop();
			}
		}
	}
	#endregion

	public Audio[] audios;
	public Dictionary<string, Audio> _audios = new Dictionary<string, Audio>();

	private void Awake() {
		foreach(Audio a in audios) {
			// A duplicate Name makes Dictionary.Add throw.
			_audios.Add(a.Name, a);
		}
	}

	public Audio getAudioByName(string name) {
		if(_audios.ContainsKey(name)) {
			return _audios[name];
		}
		return null;
	}
}
