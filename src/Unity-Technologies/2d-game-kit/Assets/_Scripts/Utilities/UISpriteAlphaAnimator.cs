/*
 * Drives a sprite's alpha from an animation curve over a position that runs from 0 to 1, wrapping
 * when looping and holding at 1 otherwise.
 */
using System;
using UnityEngine;

[Serializable]
public class UISpriteAlphaAnimator
{
	public UISprite sprite;
	public AnimationCurve curve;
	public bool loop;
	public float speed = 1;

	private float position;

	public void play()
	{
		position = 0;
	}

	public void update()
	{
		position += Time.deltaTime * speed;

		if (loop && position >= 1)
		{
			position -= 1;
		}
		else if (position >= 1)
		{
			position = 1;
		}

		sprite.alpha = curve.Evaluate(position);
	}
}
