/*
 * Displays a pager message with channel, sender name and league sprite, and scrolls the text
 * through a ScrollingMessage. It starts hidden by zeroing the alpha of its own panel and of the
 * screen panel. ShowMessage stores the new values, redraws, shows both panels and starts the
 * scroll.
 */
using UnityEngine;
using UnityEngine.Assertions;

public class PagerUI : MonoBehaviour
{
	[System.Serializable]
	public class UI
	{
		public ScrollingMessage scrollingMessage;
		public UILabel currentChannelLabel;
		public UILabel messengerNameLabel;
		public UISprite leagueSprite;
		public UIPanel screenPanel;
	}
	
	public Channel channel;
	public string messengerName;
	public string leagueSpriteName;
	public string message;

	public Color messageColor;
	
	public UI ui = new UI();
	
	public void refreshUI()
	{
		ui.currentChannelLabel.text = channel.ToString();
		ui.messengerNameLabel.text = messengerName;
		ui.leagueSprite.spriteName = leagueSpriteName;
		ui.scrollingMessage.message = message;
		ui.scrollingMessage.color = messageColor;
		ui.scrollingMessage.UpdateMessage();
	}
	
	public void ScrollMessage()
	{
		ui.scrollingMessage.StartScroll();
	}
	
	void Start()
	{
		refreshUI();
		Disappear();
	}
	
	public void Appear()
	{
		GetComponent<UIPanel>().alpha = 1;
		ui.screenPanel.alpha = 1;
	}
	
	public void Disappear()
	{
		GetComponent<UIPanel>().alpha = 0;
		ui.screenPanel.alpha = 0;
	}
	
	public void ShowMessage(string _message, Channel _channel, string _messengerName, string _leagueSpriteName)
	{
		message = _message;
		messengerName = _messengerName;
		channel = _channel;
		leagueSpriteName = _leagueSpriteName;
		// The message is stored and updated before the scroll starts, so the scroll uses the new
		// text.
		refreshUI();
		Appear();
		ScrollMessage();
	}
}
