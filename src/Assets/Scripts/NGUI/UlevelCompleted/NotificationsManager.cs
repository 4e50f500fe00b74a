using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows notifications one after another in its label: AddNotification queues one, Display starts showing
/// the queue; each stays for its settings' duration, in its settings' colour.
/// </summary>
public class NotificationsManager : MonoBehaviour
{
	[System.Serializable]
	public class LabelSettings
	{
		public Color color = Color.white;
		public float duration = 3f;
	}

	public class Notification
	{
		public string message;
		public LabelSettings settings;

		public Notification(string message, LabelSettings settings)
		{
			this.message = message;
			this.settings = settings ?? new LabelSettings();
		}
	}

	public UILabel label;

	private readonly Queue<Notification> queue = new Queue<Notification>();
	private Notification current;
	private float shownTime;

	public void AddNotification(Notification notification)
	{
		queue.Enqueue(notification);
	}

	public void Display()
	{
		if (current == null) next();
	}

	void Update()
	{
		if (current == null) return;
		shownTime += Time.deltaTime;
		if (shownTime >= current.settings.duration) next();
	}

	void next()
	{
		current = queue.Count > 0 ? queue.Dequeue() : null;
		shownTime = 0f;
		if (label == null) return;
		NGUITools.SetActive(label.gameObject, current != null);
		if (current == null) return;
		label.text = current.message;
		label.color = current.settings.color;
	}
}
