using UnityEngine;

// The first-race screen that shows how to hold the device: fades in when shown and fades out (then hides)
// once fadeInUI is cleared, which SlideFadeOut does when the player taps it.
public class StartDeviceHoldingTut : MonoBehaviour
{
	public static bool fadeInUI = true;

	public UIPanel panel;
	public float fadeSpeed = 2f;

	private void OnEnable()
	{
		fadeInUI = true;
		if (panel == null) panel = GetComponentInChildren<UIPanel>();
		if (panel != null) panel.alpha = 0f;
	}

	private void Update()
	{
		if (panel == null) return;

		float step = fadeSpeed * Time.unscaledDeltaTime;
		if (fadeInUI)
		{
			panel.alpha = Mathf.Min(1f, panel.alpha + step);
			return;
		}

		panel.alpha = Mathf.Max(0f, panel.alpha - step);
		if (panel.alpha <= 0f) gameObject.SetActive(false);
	}
}
