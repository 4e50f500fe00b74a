/*
 * Pulses a UIPanel's alpha along an AnimationCurve while the player's health lies between minHp
 * and maxHp, and hides it otherwise. Update decides whether to pulse and at what speed. LateUpdate
 * advances t from 0 to 1 and writes curve.Evaluate(t) to the panel, looping when loop is set. Win,
 * lose and player-car destruction events stop the pulse.
 */
using UnityEngine;

public class HealthFeedback : MonoBehaviour {

	public UIPanel panel;
	public AnimationCurve curve;
	private float hp;
	public float minHp = 1.0f;
	public float maxHp = 40f;
	private bool pulsing = false;
	public float flashMinHpSpeed = 1.0f;
	public float flashMaxHpSpeed = 2.0f;
	private float current_speed = 1.0f;
	private float t = 1.0f;
	private bool _is_playing = false;
    public bool loop = false;
    private bool _play = false;

	void OnEnable()
	{
		Events.instance.AddListener<WinEvent> (OnWin);
		Events.instance.AddListener<CarDestroyedEvent> (OnCarDestroyed);
		Events.instance.AddListener<LoseEvent> (OnLose);
	}

	void OnDisable()
	{
		Events.instance.RemoveListener<WinEvent> (OnWin);
		Events.instance.RemoveListener<CarDestroyedEvent> (OnCarDestroyed);
		Events.instance.RemoveListener<LoseEvent> (OnLose);
	}

	void OnWin(WinEvent e)
	{
		if (_is_playing)
			stop ();
	}

	void OnLose(LoseEvent e)
	{
		if (_is_playing)
			stop ();
	}

	void OnCarDestroyed(CarDestroyedEvent e)
	{
		if (e.destroyedObject == GameManager.Player.car.gameObject)
		{
			if(_is_playing)
				stop();
		}
	}
	
	void Update ()
	{
		hp = GameManager.Player.health;

		// Both bounds are exclusive, so hp equal to minHp or maxHp stops the pulse.
		pulsing = (hp < maxHp && hp > minHp) ? true : false;

		if (pulsing)
		{
			// Interpolates between the two speed fields by the missing fraction of maxHp; with the
			// defaults, hp 30 gives Lerp(2,1,0.25) = 1.75 and hp 10 gives 1.25.
			current_speed = Mathf.Lerp(flashMaxHpSpeed,flashMinHpSpeed,1.0f - (hp / maxHp));
			if(!_is_playing){
				play();
				_is_playing = true;
			}
		}else if(_is_playing){
			stop();
			_is_playing = false;
		}
	}

	void LateUpdate()
	{
		if (_play) {
			if (t < 1.0f) {
				t += Time.fixedDeltaTime * current_speed;
				if (t > 1.0f)
					t = 1.0f;
				panel.alpha = curve.Evaluate (t);
			} else if (loop && _play) {
				t = 0f;
			} else {
				_play = false;
			}
		} else if (panel.alpha != 0f) {
			panel.alpha = 0f;
		}
	}

	void play()
	{
		t = 0f;
		_play = true;
	}

	void stop()
	{
		t = 1.0f;
		_play = false;
	}
}
