/*
 * Drives smoke particle effects and a one-off explosion on this object. Start instantiates each
 * particle prefab as a stopped child at offset. It creates the explosion instance unparented and
 * turns off its audio trigger, so that sound plays only through explode(). Setting
 * emissionStrength chooses which smoke system plays, and reset stops everything and forces the
 * next set to be applied.
 */
using UnityEngine;

public class SmokeController : MonoBehaviour {
	
	public Vector3 offset = new Vector3(0f, 0.1f, 1f);
	public Vector3 explosionOffset = new Vector3(0f, 0.2f, 0f);
	public GameObject[] particlesPrefabs;
	public GameObject explosionPrefab;
	private GameObject[] objs;
	private float _emissionStrength = 0f;
	private float _previousEmissionStrength = 0f;
	private ParticleSystem _particleSystem;
	private ParticleSystem explosionParticleSystem;
	
	/// <summary>
	/// Acts only when the clamped value changes. A value of 0.25 or less stops and clears all
	/// systems; above 0.25 and below 0.5 plays index 0; 0.5 up to 0.75 plays index 1; 0.75 up to 1
	/// plays index 2; exactly 1 stops all three without clearing. So 0.6 plays only index 1. Any
	/// value above 0.25 needs at least three instantiated prefabs.
	/// </summary>
	public float emissionStrength {
		get { return _emissionStrength; }
		set {
			_emissionStrength = Mathf.Clamp(value, 0f, 1f);
			if(_previousEmissionStrength != _emissionStrength) {
				_previousEmissionStrength = _emissionStrength;
				if(_emissionStrength > 0.25f) {
					if(_emissionStrength < 0.5f) {
						emit(0, true);
						emit(1, false);
						emit(2, false);
					}else if(_emissionStrength < 0.75f) {
						emit(0, false);
						emit(1, true);
						emit(2, false);
					}else if(_emissionStrength < 1f) {
						emit(0, false);
						emit(1, false);
						emit(2, true);
					}else {
						emit(0, false);
						emit(1, false);
						emit(2, false);
					}
				}else {
					emit(false);
				}
			}
		}
	}

	/// <summary>
	/// Passing true to Play and Stop also affects child systems; live particles are not cleared
	/// here.
	/// </summary>
	public void emit(int index, bool _emit) {
		_particleSystem = objs[index].GetComponent<ParticleSystem>();
		if(_emit) {
			if(!_particleSystem.isPlaying) {
				_particleSystem.Play(true);
			}
		} else {
			if(_particleSystem.isPlaying) {
				_particleSystem.Stop(true);
			}
		}
	}

	public void reset() {
		emit(false);
		// Makes the stored previous value differ from the current one, so the next
		// emissionStrength set is applied even if the value is unchanged.
		_previousEmissionStrength = _emissionStrength + 1;
	}

	private void Start() {
		objs = new GameObject[particlesPrefabs.Length];
		for(int i = 0; i < particlesPrefabs.Length; i ++) {
			objs[i] = Instantiate(particlesPrefabs[i], transform.position, transform.rotation) as GameObject;
			if(objs[i]) {
				objs[i].transform.parent = transform;
				objs[i].transform.localPosition = offset;
				objs[i].transform.localEulerAngles = Vector3.zero;
				_particleSystem = objs[i].GetComponent<ParticleSystem>();
				_particleSystem.Stop(true);
			}
		}
		if(explosionPrefab != null) {
			GameObject explosionObj = Instantiate(explosionPrefab, transform.position + explosionOffset, transform.rotation) as GameObject;
			explosionParticleSystem = explosionObj.GetComponent<ParticleSystem>();
			explosionParticleSystem.Stop();
			FMODAudioPlayOneShot audio = explosionParticleSystem.GetComponent<FMODAudioPlayOneShot>();
			audio.trigger = FMODAudioPlayOneShot.Trigger.None;
		}
	}

	/// <summary>
	/// The explosion is unparented, so it is moved to this object's current position and rotation
	/// on every call.
	/// </summary>
	public void explode() {
		if(explosionParticleSystem != null) {
			explosionParticleSystem.Play();
			FMODAudioPlayOneShot audio = explosionParticleSystem.GetComponent<FMODAudioPlayOneShot>();
			explosionParticleSystem.transform.position = transform.position + explosionOffset;
			explosionParticleSystem.transform.rotation = transform.rotation;
			if(audio != null) {
				audio.play();
			}
		}
	}
	
	/// <summary>
	/// Returns before Start has built objs. Stopping also clears live particles, so the smoke
	/// vanishes at once instead of fading.
	/// </summary>
	public void emit(bool _value) {
		if(objs == null) {
			return;
		}
		foreach(GameObject obj in objs) {
			_particleSystem = obj.GetComponent<ParticleSystem>();
			if(_value) {
				if(!_particleSystem.isPlaying) {
					_particleSystem.Play(true);
				}
			} else {
				if(_particleSystem.isPlaying) {
					_particleSystem.Stop(false);
				}
			}
			if(!_value) {
				_particleSystem.Clear(true);
			}
		}
	}
}
