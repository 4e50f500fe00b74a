// Stand-in for FMOD Studio's low-level API and its legacy (1.x) Unity integration (FMOD_StudioSystem,
// FMOD.Studio.UnityUtil) as the game calls them. Nothing sounds: an event instance keeps whether it plays,
// its volume and the values of its parameters; any parameter name is found.
using System.Collections.Generic;
using UnityEngine;

namespace FMOD
{
	public enum RESULT { OK, ERR_INVALID_HANDLE }

	public struct VECTOR
	{
		public float x;
		public float y;
		public float z;
	}
}

namespace FMOD.Studio
{
	public enum STOP_MODE { IMMEDIATE }

	public enum PLAYBACK_STATE { PLAYING, STOPPED }

	public struct ATTRIBUTES_3D
	{
		public VECTOR position;
	}

	public class ParameterInstance
	{
		float value;

		public RESULT setValue(float value)
		{
			this.value = value;
			return RESULT.OK;
		}

		public RESULT getValue(out float value)
		{
			value = this.value;
			return RESULT.OK;
		}
	}

	public class EventInstance
	{
		public readonly string path;
		readonly Dictionary<string, ParameterInstance> parameters = new Dictionary<string, ParameterInstance>();
		bool playing;
		bool released;
		float volume = 1f;

		public EventInstance(string path)
		{
			this.path = path;
		}

		public RESULT getParameter(string name, out ParameterInstance instance)
		{
			if (!parameters.TryGetValue(name, out instance))
				parameters[name] = instance = new ParameterInstance();
			return RESULT.OK;
		}

		public RESULT start()
		{
			if (released) return RESULT.ERR_INVALID_HANDLE;
			playing = true;
			return RESULT.OK;
		}

		/// <summary>Nothing sounds, so a one-shot event has ended by the time it is released.</summary>
		public RESULT release()
		{
			released = true;
			playing = false;
			return RESULT.OK;
		}

		public RESULT stop(STOP_MODE mode)
		{
			playing = false;
			return RESULT.OK;
		}

		public RESULT getPlaybackState(out PLAYBACK_STATE state)
		{
			state = playing ? PLAYBACK_STATE.PLAYING : PLAYBACK_STATE.STOPPED;
			return RESULT.OK;
		}

		public RESULT setVolume(float volume)
		{
			this.volume = volume;
			return RESULT.OK;
		}

		public RESULT getVolume(out float volume)
		{
			volume = this.volume;
			return RESULT.OK;
		}

		public RESULT set3DAttributes(ATTRIBUTES_3D attributes)
		{
			return RESULT.OK;
		}
	}

	public static class UnityUtil
	{
		public static ATTRIBUTES_3D to3DAttributes(Vector3 position)
		{
			ATTRIBUTES_3D a = new ATTRIBUTES_3D();
			a.position = new VECTOR { x = position.x, y = position.y, z = position.z };
			return a;
		}

		public static void ERRCHECK(RESULT result)
		{
			if (result != RESULT.OK)
				Debug.LogError("FMOD Error (" + result + ")");
		}
	}
}

/// <summary>The integration's studio system: made on first use and kept across scenes.</summary>
public class FMOD_StudioSystem : MonoBehaviour
{
	static FMOD_StudioSystem sInstance;

	public static FMOD_StudioSystem instance
	{
		get
		{
			if (sInstance == null)
			{
				GameObject go = new GameObject("FMOD_StudioSystem");
				sInstance = go.AddComponent<FMOD_StudioSystem>();
				DontDestroyOnLoad(go);
			}
			return sInstance;
		}
	}

	public FMOD.Studio.EventInstance GetEvent(string path)
	{
		return new FMOD.Studio.EventInstance(path);
	}
}
