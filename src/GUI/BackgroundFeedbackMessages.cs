/*
 * Shows a message over a tinted background, then hides both once duration seconds of scaled game
 * time pass.
 */
using UnityEngine;

public class BackgroundFeedbackMessages : FeedbackMessages 
{
	public UILabel textLabel;
	public UISprite background;
	
	private float delay = 0;
	
	public override void DisplayMessage(string message, float size, float duration, Color color)
	{
		NGUITools.SetActive(textLabel.gameObject, true);
		NGUITools.SetActive(background.gameObject, true);
		textLabel.text = message;
		background.color = color;
		// A new message restarts the countdown; zero or less leaves it shown.
		delay = duration;
	}
	
	private void Update()
	{
		if(delay > 0)
		{
			delay -= Time.deltaTime;
			if(delay <= 0)
			{
				NGUITools.SetActive(textLabel.gameObject, false);
				NGUITools.SetActive(background.gameObject, false);
			}
		}
	}
}
