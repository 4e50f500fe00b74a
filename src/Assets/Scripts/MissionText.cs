using UnityEngine;

// The mission objective line in the HUD ("Head towards the red arrow."): shows a text for the given
// seconds, popping it in when animate is set, then hides it.
public class MissionText : MonoBehaviour
{
	public static MissionText Singleton { get; private set; }

	public UILabel label;
	public float popScale = 1.5f;
	public float popTime = 0.3f;
	public bool animate;

	private float _remaining;
	private float _shownFor;

	private void Awake()
	{
		Singleton = this;
		if (label != null) label.gameObject.SetActive(false);
	}

	public void showText(string text, float duration)
	{
		_remaining = duration;
		_shownFor = 0f;
		if (label == null) return;

		label.text = text;
		label.gameObject.SetActive(!string.IsNullOrEmpty(text) && duration > 0f);
		label.transform.localScale = animate ? Vector3.one * popScale : Vector3.one;
	}

	private void Update()
	{
		if (label == null || !label.gameObject.activeSelf) return;

		_shownFor += Time.deltaTime;
		if (animate)
		{
			float scale = Mathf.Lerp(popScale, 1f, Mathf.Clamp01(_shownFor / popTime));
			label.transform.localScale = Vector3.one * scale;
		}

		_remaining -= Time.deltaTime;
		if (_remaining <= 0f) label.gameObject.SetActive(false);
	}
}
