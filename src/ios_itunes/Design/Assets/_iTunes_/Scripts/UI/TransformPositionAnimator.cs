using UnityEngine;

// Slides a transform between two local positions (CharacterPopupUI's character): Default plays from -> to,
// Reverse plays to -> from; end() jumps to where the current option ends. Runs in real time, so it also
// moves while the game is paused.
public class TransformPositionAnimator : MonoBehaviour
{
	public enum Option { Default, Reverse }

	public Option option = Option.Default;
	public Transform target;
	public Vector3 from;
	public Vector3 to;
	public float duration = 0.3f;

	private float _position = 1f;
	private bool _playing;

	private Transform moved { get { return target != null ? target : transform; } }

	public void Play()
	{
		_position = 0f;
		_playing = true;
		apply();
	}

	public void end()
	{
		_position = 1f;
		_playing = false;
		apply();
	}

	private void Update()
	{
		if (!_playing) return;

		_position = duration > 0f ? Mathf.Clamp01(_position + Time.unscaledDeltaTime / duration) : 1f;
		apply();
		if (_position >= 1f) _playing = false;
	}

	private void apply()
	{
		float t = option == Option.Default ? _position : 1f - _position;
		moved.localPosition = Vector3.Lerp(from, to, t);
	}
}
