/*
 * Switches an AzureLederboardUI to the chosen state when the configured NGUI event fires on this
 * object. Outside the editor, the friends state needs a valid Facebook session; without one, a
 * login is requested instead. With checkFacebookEnabled set and Facebook disabled, the button
 * deactivates itself in Start.
 */
using Prime31;
using UnityEngine;

public class UIButtonLeaderboardSwitcher : MonoBehaviour
{
	public enum Trigger
	{
		OnClick,
		OnMouseOver,
		OnMouseOut,
		OnPress,
		OnRelease
	}

	public AzureLederboardUI leaderboardUI;

	public AzureLederboardUI.State selectState;

	public Trigger trigger;

	public bool checkFacebookEnabled;

	private void Start()
	{
		if (!Terms.FacebookEnabled && checkFacebookEnabled)
		{
			base.gameObject.SetActive(value: false);
		}
	}

	private void OnHover(bool isOver)
	{
		// Hover and press each deliver both edges to one handler, and the trigger picks the edge
		// that counts.
		if (base.enabled && ((isOver && trigger == Trigger.OnMouseOver) || (!isOver && trigger == Trigger.OnMouseOut)))
		{
			action();
		}
	}

	private void OnPress(bool isPressed)
	{
		if (base.enabled && ((isPressed && trigger == Trigger.OnPress) || (!isPressed && trigger == Trigger.OnRelease)))
		{
			action();
		}
	}

	private void OnClick()
	{
		if (base.enabled && trigger == Trigger.OnClick)
		{
			action();
		}
	}

	private void action()
	{
		if (leaderboardUI != null)
		{
			if (selectState == AzureLederboardUI.State.MyFriends && !Application.isEditor)
			{
				if (!FacebookAndroid.isSessionValid())
				{
					Events.instance.Raise(new FacebookTriggerLoginEvent());
				}
				else
				{
					leaderboardUI.setState(selectState);
				}
			}
			else
			{
				leaderboardUI.setState(selectState);
			}
		}
	}
}
