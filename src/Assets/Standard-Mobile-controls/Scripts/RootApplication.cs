using UnityEngine;

/// <summary>
/// The application root: keeps the scene's switchable entities by key and turns them on or off
/// (Joystick turns "empty" off when it goes away).
/// </summary>
public class RootApplication : MonoBehaviour
{
	[System.Serializable]
	public class Entity
	{
		public string key;
		public GameObject target;
	}

	public static RootApplication Singleton { get; private set; }

	public Entity[] entities = new Entity[0];

	void Awake()
	{
		Singleton = this;
	}

	public void switchEntityByKey(string key, bool value)
	{
		foreach (Entity e in entities)
			if (e.key == key && e.target != null) e.target.SetActive(value);
	}
}
