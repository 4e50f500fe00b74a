/*
 * Drives the global and clan chat windows, nitro requests and donations, and unread indicators
 * through server requests. Update adds frame time to each channel's timer. When a timer reaches
 * its interval and that window is active, it asks for messages newer than the channel's last
 * timestamp. The parsers append the messages and move that timestamp forward. Sending a message
 * resets the channel timer and routes the reply through the same parser. A separate countdown
 * polls for notification flags while updateNotifications is true.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;
using CodeStage.AntiCheat.ObscuredTypes;

public class ChatServerHandler : ServerBehaviour {
	
	void Start () {
		// Start needs both ChatInput references and clanServerHandler assigned; leaving a clan
		// clears the clan chat through LeftClan.
		globalChat.input.TextAdded += globalTextAdded;
		clanChat.input.TextAdded += clanTextAdded;

		clanServerHandler.LeaveClan += LeftClan;
	}
	
	/// <summary>
	/// Starting fifteen minutes back means the first poll asks for messages since fifteen minutes
	/// before this component was created.
	/// </summary>
	private DateTime lastMessage = DateTime.UtcNow.AddMinutes(-15);
	private DateTime lastClanMessage = DateTime.UtcNow.AddMinutes(-15);
	
	public class ChatMessage {
		public string message;
		public string author;
		public int userId;
		public string current;
		public string created;
		
		public int type;
		public int rank;
		
		public int requestId;
		
		public string gang;
		public int gangSymbol;
	}
	
	/// <summary>
	/// Fixed text sent as the message part of every nitro request.
	/// </summary>
	public static string requestNitroMessage = "Requesting_Nitro";
	
	public NitroDonationReceiver nitroDonationReceiver;
	public ClanServerHandler clanServerHandler;
	
	[System.Serializable]
	public class ChatControls {
		public ChatInput input;
		public ChatMessageManager msgManager;
		public GameObject chatWindow;
		/// <summary>
		/// Seconds counted since the last poll or send; compared against updateInterval each frame.
		/// </summary>
		public float updTime;
		public float updateInterval = 2f;
		
	}
	
	public ChatControls globalChat;
	public ChatControls clanChat;
	
	ChatMessageDefinition msr;
	
	public event CooldownLoadedEvent NitroRequestCooldownLoaded;
	
	private void Update() {
		
		globalChat.updTime += Time.deltaTime;
		clanChat.updTime += Time.deltaTime;
		
		// The timer keeps growing while the window is hidden, so a poll fires on the first frame
		// the window is active. With an interval of 2, a timer at 2.01 sends the request and
		// resets to 0.
		if(globalChat.updTime >= globalChat.updateInterval) {
			if(NGUITools.GetActive(globalChat.chatWindow)) {
				// Fourteen-digit year-to-second stamp; a time of 14:05:09 ends in 140509.
				string dateString = lastMessage.ToString("yyyyMMddHHmmss");
				sendServerRequest(string.Format("chat/get/{0}/{1}", getUserKey(), dateString), parseGlobalMessages);
				globalChat.updTime = 0f;
			}
		}
		if(clanChat.updTime >= clanChat.updateInterval) {
			if(NGUITools.GetActive(clanChat.chatWindow)) {
				string dateString = lastClanMessage.ToString("yyyyMMddHHmmss");
				sendServerRequest(string.Format("chat/getclan/{0}/{1}", getUserKey(), dateString), parseClanMessages);
				clanChat.updTime = 0f;
			}
		}
		if(updateNotifications){
			// notificationDelay starts at 0, so the first frame with notifications on polls at
			// once.
			notificationDelay -= Time.deltaTime;
			if(notificationDelay <= 0){
				getMessageNotifications();
				notificationDelay = notificationUpdateInterval;
			}
		}
	}
	
	private void globalTextAdded(string text) {
		// An empty input sends nothing.
		if(text == string.Empty) {
			return;
		}
		text = escapeString(text);
		// Resetting the timer avoids an extra poll right after sending, since the send reply is
		// parsed as new messages.
		globalChat.updTime = 0f;
		
		string dateString = lastMessage.ToString("yyyyMMddHHmmss");
		sendServerRequest(string.Format("chat/send/{0}/{1}/{2}",ObscuredPrefs.GetString("ServerUserKey"), dateString, text), parseGlobalMessages);
	}
	
	private void clanTextAdded(string text) {
		if(text == string.Empty) {
			return;
		}
		
		text = escapeString(text);
		clanChat.updTime = 0f;
		
		string dateString = lastClanMessage.ToString("yyyyMMddHHmmss");
		sendServerRequest(string.Format("chat/sendclan/{0}/{1}/{2}",ObscuredPrefs.GetString("ServerUserKey"), dateString, text), parseClanMessages);
	}
	
	public void getRequestCooldown() {
		sendServerRequest(string.Format("chat/reqcd/{0}", getUserKey()), cooldownSet);
	}
	
	private void cooldownSet(WWW www) {
		if(www.text == string.Empty) {
			return;
		}
		print("rCD = \n" + www.text);
		// int.Parse throws on a non-numeric reply; empty replies have already returned.
		int cd = int.Parse(www.text);
		
		if(NitroRequestCooldownLoaded != null) {
			NitroRequestCooldownLoaded.Invoke(cd);
		}
	}
	
	private void LeftClan() {
		clanChat.msgManager.Clear();
	}
	
	private void parseGlobalMessages(WWW www) {
		if(www.text == string.Empty) {
			return;
		}
		List<ChatMessage> messages = JsonMapper.ToObject<List<ChatMessage>>(www.text);
		
		foreach(ChatMessage msg in messages) {
			globalChat.msgManager.AddMessage(msg);
		}
		
		if(messages.Count > 0) {
			// The last element is treated as the newest. Its created text, parsed with
			// Convert.ToDateTime under the current culture, becomes the start of the next poll.
			lastMessage = Convert.ToDateTime(messages[messages.Count - 1].created);
		}
	}
	
	private void parseClanMessages(WWW www) {
		if(www.text == string.Empty) {
			return;
		}
		List<ChatMessage> messages = JsonMapper.ToObject<List<ChatMessage>>(www.text);
		
		foreach(ChatMessage msg in messages) {
			clanChat.msgManager.AddMessage(msg);
		}
		
		if(messages.Count > 0) {
			lastClanMessage = Convert.ToDateTime(messages[messages.Count - 1].created);
		}
	}
	
	public void RequestNitro(int amount) {
		sendServerRequest(string.Format("chat/nitroreq/{0}/{1}/{2}", getUserKey(), amount, requestNitroMessage));
	}
	
	public void DonateNitro(int requestId, int nitroType) {
		sendServerRequest(string.Format("chat/nitrodon/{0}/{1}/{2}", getUserKey(), requestId, nitroType));
	}
	
	public void RefreshRequestNitroMessage(int requestId, ChatMessageDefinition _msr) {
		// This request carries no user key, and the reply goes to the message definition's own
		// handler rather than to this class.
		sendServerRequest(string.Format("chat/getreq/{0}",requestId), _msr.gotUpdateInfo);
	}
	private void GetClanChatRequest(WWW www) {
		if(www.text == string.Empty) {
			return;
		}
		print("ChatReq = \n" + www.text);
		// A "REMOVE" reply removes the message and skips all updates.
		if(www.text == "REMOVE") {
			msr.Remove();
			return;
		}
		ChatMessageDefinition.RequestData rData = JsonMapper.ToObject<ChatMessageDefinition.RequestData>(www.text);
		msr.req.max_amount = rData.maxAmount;
		msr.req.donated_amount = rData.donatedAmount;
		

		System.Globalization.CultureInfo provider = System.Globalization.CultureInfo.InvariantCulture;
        var format = "yyyy-MM-dd HH:mm:ss";

		
		// new DateTime() is DateTime.MinValue, which stays in expire_dt when expireTs is null or
		// does not match the format.
		DateTime expDate = new DateTime();
		

		if(rData.expireTs != null)
		{
			try {
	        // Parsing uses the invariant culture and the exact pattern yyyy-MM-dd HH:mm:ss, so any
	        // other layout falls into the catch.
	        expDate = DateTime.ParseExact(rData.expireTs, format, provider);
			}
			catch (FormatException)
			{
			    print("wrong format");
			}
		}
		else{	Debug.LogError("expireTS == NULL");}
		
        msr.expire_dt = expDate;
	}
	public void RefreshDonationsAmount(int requestId, ChatMessageDefinition _msr) {
		// The reply goes to the message definition's gotDonationsAmount.
		sendServerRequest(string.Format("chat/getdon/{0}/{1}", getUserKey(), requestId), _msr.gotDonationsAmount);
	}
	
	/// <summary>
	/// Only logs the reply text.
	/// </summary>
	private void GetDonationsAmount(WWW www) {
		if(www.text == string.Empty) {
			print("text is empty");
			return;
		}
		print("GetDon = \n" + www.text);
	}
	
	public void ReceiveNitroDonations() {
		sendServerRequest(string.Format("chat/getnitro/{0}",getUserKey()), ReceiveNitro);
	}
	
	private void ReceiveNitro(WWW www) {
		if(www.text == string.Empty) {
			return;
		}
		print("ReceiveDon = \n" + www.text);
		List<NitroDonationReceiver.NitroDonation> messageReceived = JsonMapper.ToObject<List<NitroDonationReceiver.NitroDonation>>(www.text);
		// Without an assigned receiver, the parsed donations are discarded.
		if(nitroDonationReceiver != null) {
			nitroDonationReceiver.ApplyNitroDonations(messageReceived);
		}
	}
	
	public delegate void CooldownLoadedEvent(int value);

	public GameObject chatNotification;
	public GameObject messageNotification;
	
	public GameObject chatPanel;
	public GameObject messagePanel;
	
	float notificationDelay = 0f;
	public float notificationUpdateInterval = 5f;
	public bool updateNotifications = false;
	
	public void getMessageNotifications() {
		if(!updateNotifications) return;
		sendServerRequest(string.Format("chat/getnotifications/{0}", getUserKey()), NotificationsRecieved);
	}
	
	private void NotificationsRecieved(WWW www){
		// Re-checked in the callback so that replies arriving after notifications are switched off
		// change nothing.
		if(!updateNotifications) return;
		if(www.text == string.Empty) {
			return;
		}
		int[] recieved = JsonMapper.ToObject<int[]>(www.text);
		// The reply must hold at least two flags: index 0 for chat and index 1 for messages, where
		// 1 means new. For example, [1,0] lights only the chat indicator.
		if(recieved == null || recieved.Length < 2)
			return;
		
		if(recieved[0] == 1) {
			// A missing panel counts as closed, so the indicator still shows.
			if(chatPanel == null || !chatPanel.activeInHierarchy) {
				NGUITools.SetActive( chatNotification, true );
			}
		}
		if(recieved[1] == 1) {
			if(messagePanel == null || !messagePanel.activeInHierarchy) {
				
				// Player data is refreshed only if a UserServerHandler sits on the same
				// GameObject.
				var userServerHandler = GetComponent<UserServerHandler>();
				if(userServerHandler != null){
					userServerHandler.GetPlayerData();
				}
				
				NGUITools.SetActive( messageNotification, true );
			}
		}
	}
	
}
