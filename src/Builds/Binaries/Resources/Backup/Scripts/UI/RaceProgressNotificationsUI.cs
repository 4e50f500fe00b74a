using UnityEngine;

// The race HUD's lap notice ("LAP 2/3"): shown for displayTime when the player starts a new lap of the
// RaceProgressIndicatorPath, then faded out. BossResultUI hides its panel when the results come up.
public class RaceProgressNotificationsUI : MonoBehaviour
{
	public static RaceProgressNotificationsUI Singleton { get; private set; }

	public UIPanel panel;
	public UILabel label;
	public string lapFormat = "LAP {0}/{1}";
	public float displayTime = 2f;

	private int _lap;
	private float _timer;

	private void Awake()
	{
		Singleton = this;
		if (panel == null) panel = GetComponent<UIPanel>();
		if (panel != null) panel.alpha = 0f;
	}

	private void Update()
	{
		RaceProgressIndicatorPath path = RaceProgressIndicatorPath.Singleton;
		if (path != null && path.currentLap > _lap)
		{
			_lap = path.currentLap;
			if (_lap < path.lapCount)
			{
				if (label != null) label.text = string.Format(lapFormat, _lap + 1, path.lapCount);
				_timer = displayTime;
			}
		}

		if (_timer <= 0f || panel == null) return;
		_timer -= Time.deltaTime;
		panel.alpha = Mathf.Clamp01(_timer / (displayTime * 0.25f));
	}
}
