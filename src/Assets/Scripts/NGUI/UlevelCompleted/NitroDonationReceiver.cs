/*
 * Polls the chat server handler for nitro donations every updateInterval seconds while active.
 * ApplyNitroDonations turns each donation into a notification using notificationFormat and
 * labelSettings, then shows the notifications through the notifications manager.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;

using RestSharp;

using CodeStage.AntiCheat.ObscuredTypes;

public class NitroDonationReceiver : MonoBehaviour {
	
	public ChatServerHandler chatServerHandler;
	public TopPanel topPanel;
	public NotificationsManager notificationsManager;
	
	public string notificationFormat = "You received 1 level {0} nitro from: {1}";
		
	public float updateInterval;

	private float updTime;
	
	[SerializeField]
	public NotificationsManager.LabelSettings labelSettings = new NotificationsManager.LabelSettings();
	
	public void ApplyNitroDonations(List<NitroDonation> ndList){
		// An empty list adds nothing and does not call Display.
		if (ndList.Count==0) return;
		MakeNotifications(ndList);
		ReceiveNitro(ndList);
		notificationsManager.Display();
	}
	
	void MakeNotifications (List<NitroDonation> ndList) {
		for (int i=0;i<ndList.Count;i++) {
			// Shown type is nitroType plus one, so nitroType 0 appears as "level 1".
			int type = ndList[i].nitroType+1;
			string name = ndList[i].name;
			string message = string.Format(this.notificationFormat,type,name);
			NotificationsManager.Notification notification = new NotificationsManager.Notification(message,labelSettings);
			notificationsManager.AddNotification(notification);
		}
	}
	
	void ReceiveNitro (List<NitroDonation> ndList) {
		
	}

	void Update () {
		// The timer keeps counting while the object is inactive, so the first active frame after a
		// long pause polls at once.
		this.updTime+=Time.deltaTime;
		// With updateInterval 0, this polls every frame while active.
		if (gameObject.activeInHierarchy && this.updTime>=this.updateInterval) {
			chatServerHandler.ReceiveNitroDonations();
			// Reset only after a poll, so polls are at least updateInterval apart.
			this.updTime = 0f;
		}
		
	}
	
	/// <summary>
	/// One donation entry: the sender's name and nitroType feed the notification text.
	/// </summary>
	public class NitroDonation {
		public int id;
		public int userFrom;
		public int userTo;
		public int nitroType;
		public string name;
	}
}
