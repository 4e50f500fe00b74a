using System.Collections.Generic;
using UnityEngine;

// The stunt message in the HUD ("DONUT!", "GREAT!"): shows each message (and its XP, if any) for
// displayTime, one after the other, scaling in and fading out. Drifts and donuts are shown as they
// happen; their XP itself is added by TopPanel.
public class StuntXp : MonoBehaviour
{
	public class Message
	{
		public int xp;
		public string text;

		public Message(int _xp, string _text)
		{
			xp = _xp;
			text = _text;
		}
	}

	public static StuntXp Singleton { get; private set; }

	public UILabel label;
	public UILabel xpLabel;
	public UIPanel panel;
	public float displayTime = 1.5f;
	public float startScale = 2f;

	private readonly Queue<Message> _queue = new Queue<Message>();
	private float _timer;

	private void Awake()
	{
		Singleton = this;
		if (panel != null) panel.alpha = 0f;
	}

	private void OnEnable()
	{
		Events.instance.AddListener<DonutEvent>(OnDonut);
		Events.instance.AddListener<DriftEvent>(OnDrift);
	}

	private void OnDisable()
	{
		Events.instance.RemoveListener<DonutEvent>(OnDonut);
		Events.instance.RemoveListener<DriftEvent>(OnDrift);
	}

	private void OnDonut(DonutEvent e)
	{
		PlayMessage(new Message(e.donut.xp, e.donut.text));
	}

	private void OnDrift(DriftEvent e)
	{
		PlayMessage(new Message(e.drift.xp, e.drift.text));
	}

	public void PlayMessage(Message message)
	{
		_queue.Enqueue(message);
		if (_timer <= 0f) showNext();
	}

	private void showNext()
	{
		Message message = _queue.Dequeue();
		if (label != null) label.text = message.text.ToUpper();
		if (xpLabel != null) xpLabel.text = message.xp > 0 ? "+" + message.xp + " XP" : string.Empty;
		_timer = displayTime;
	}

	private void Update()
	{
		if (_timer <= 0f) return;

		_timer -= Time.deltaTime;
		float progress = 1f - Mathf.Clamp01(_timer / displayTime);
		if (panel != null)
		{
			panel.alpha = 1f - progress * progress;
			float scale = Mathf.Lerp(startScale, 1f, Mathf.Clamp01(progress * 4f));
			panel.transform.localScale = new Vector3(scale, scale, 1f);
		}

		if (_timer <= 0f && _queue.Count > 0) showNext();
	}
}
