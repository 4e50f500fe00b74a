using System.Collections.Generic;

// The game's event bus: Events.instance.AddListener<XEvent>(OnX), RemoveListener<XEvent>(OnX),
// Raise(new XEvent(...)). Raise calls the listeners of the event's own type, in the order they were added.
[System.Serializable]
public class GameEvent
{
}

public class Events
{
	public delegate void EventDelegate<T>(T e) where T : GameEvent;

	class Listener
	{
		public System.Delegate key;
		public System.Action<GameEvent> call;
		public bool removed;
	}

	static Events eventsInstance;

	public static Events instance
	{
		get
		{
			if (eventsInstance == null)
			{
				eventsInstance = new Events();
			}
			return eventsInstance;
		}
	}

	Dictionary<System.Type, List<Listener>> listeners = new Dictionary<System.Type, List<Listener>>();

	public void AddListener<T>(EventDelegate<T> del) where T : GameEvent
	{
		if (del == null) return;

		List<Listener> list;
		if (!listeners.TryGetValue(typeof(T), out list))
		{
			list = new List<Listener>();
			listeners[typeof(T)] = list;
		}
		if (list.Exists(l => l.key.Equals(del))) return;

		list.Add(new Listener { key = del, call = e => del((T)e) });
	}

	public void RemoveListener<T>(EventDelegate<T> del) where T : GameEvent
	{
		if (del == null) return;

		List<Listener> list;
		if (!listeners.TryGetValue(typeof(T), out list)) return;

		int index = list.FindIndex(l => l.key.Equals(del));
		if (index < 0) return;

		list[index].removed = true;
		list.RemoveAt(index);
	}

	public void Raise(GameEvent e)
	{
		if (e == null) return;

		List<Listener> list;
		if (!listeners.TryGetValue(e.GetType(), out list) || list.Count == 0) return;

		// A copy, so that listeners may add or remove listeners while the event is raised;
		// one removed meanwhile is not called any more.
		Listener[] current = list.ToArray();
		for (int i = 0; i < current.Length; i++)
		{
			if (!current[i].removed)
			{
				current[i].call(e);
			}
		}
	}
}
