/*
 * Plays a screen flash by driving a panel's alpha along an animation curve. play resets t to 0,
 * LateUpdate advances t to 1, and after that the alpha is held at 0.
 */
using UnityEngine;

public class FlashScreen : MonoBehaviour 
{
	public UIPanel panel;
	public AnimationCurve curve;
	float t = 1;
	public float speed = 1;

	public static FlashScreen Singleton { get; private set; }

	void Awake()
	{
		Singleton = this;
	}

	public void play()
	{
		t = 0;
	}

	void  LateUpdate ()
	{
		if (t < 1) 
		{
			// Advances by the fixed time step per rendered frame. With a 0.02 step and speed 1,
			// the flash lasts 50 frames whatever the frame rate.
			t += Time.fixedDeltaTime * speed;
			if (t > 1) t = 1;
			panel.alpha = curve.Evaluate (t);
		}
		else
		{
			if (panel.alpha != 0)
			panel.alpha = 0;
		}
	}

}
