/*
 * Stores the sound on/off choice in ObscuredPrefs and mirrors it into AudioListener.pause.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{

	public static SoundManager Singleton{get;private set;}
	
	string soundEnabled = "SoundEnabled";
	
	void Awake(){
		Singleton = this;
		AudioListener.pause = !isOn ;
	}
	
	public bool isOn{
		get{	
			// A stored 0 is rewritten as on (1) before reading. Off is stored as -1, so 0 stays
			// distinct from both choices.
			if(CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt(soundEnabled) == 0) isOn = true;
			return CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt(soundEnabled)==1 ;
		} 
		set{
			int valueToInt = !value ?-1:1;
			CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt(soundEnabled,valueToInt);
			// Reads the value back through the getter, then lets MusicManager restart playback if
			// it exists.
			AudioListener.pause = !isOn ;
			if (MusicManager.Singleton)
				MusicManager.Singleton.play ();
		}
	}
}
