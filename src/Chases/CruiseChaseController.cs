using System.Collections.Generic;
using UnityEngine;

// On the player car in the chase scenes: knows the police cars chasing it (AIChase adds itself), reads the
// car's health, and when the car is wrecked ends the chase (StopChasersEvent) and, unless a mission flow
// handles the crash itself (switchSceneOnCrash = false: set by the flows, or by the scene), fades to crashScene.
public class CruiseChaseController : MonoBehaviour
{
	public List<AIChase> chasers = new List<AIChase>();
	public bool switchSceneOnCrash = true;
	public string crashScene = "garage";

	// the car's smash resistance, set by Car from its upgrades
	public float DamageResistance;

	private HealthController _health;
	private bool _crashed;

	public float currentPlayerHealth
	{
		get
		{
			if (_health == null) _health = GetComponent<HealthController>();
			return _health != null ? _health.currentHealth : 0f;
		}
	}

	private void Update()
	{
		chasers.RemoveAll(chaser => chaser == null);

		float health = currentPlayerHealth;
		if (_crashed || _health == null || health > 0f) return;
		_crashed = true;

		Events.instance.Raise(new StopChasersEvent());

		if (switchSceneOnCrash && SceneFadeInOut.Singleton != null)
		{
			SceneFadeInOut.Singleton.toScene = crashScene;
			SceneFadeInOut.Singleton.setState(SceneFadeInOut.State.SceneEnding);
		}
	}
}
