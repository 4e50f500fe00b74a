/*
 * Controls one chat entry: ChatMessageManager fills its author and message fields, and refreshUI
 * lays out the labels and sizes the click collider. For nitro request entries, Update calls
 * refresh every updateInterval seconds, which hands this entry to chatServerHandler. gotUpdateInfo
 * takes the request JSON, redraws the progress bar through DonatedAmount and, for other players'
 * requests only, asks for the current user's donation. gotDonationsAmount takes that reply and
 * CheckDonationsAmount decides whether the donate button shows. The req object is the state these
 * steps share.
 */
using UnityEngine;
using System;
using System.Security.Permissions;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using LitJson;

public class ChatMessageDefinition : MonoBehaviour{
	/// <summary>
	/// Seconds since the last poll; Start seeds it with updateInterval so the first Update of a
	/// request entry polls at once.
	/// </summary>
	private float updTime=0;
	
	public ChatServerHandler chatServerHandler;
	public ChatMessageManager chatMessageManager;
	
	public DateTime expire_dt;

	[Serializable]
	public class UI{
		public GameObject bottomAligned = null;
		
		
		public UILabel name = null;
		public UILabel rank = null;
		public UILabel gang = null;
		public UILabel time = null;
		public UILabel message = null;
		public UISprite gangSymbol = null;
		
		public UILabel nitroAmount = null;
		public UIButton donateButton = null; 
		
		public ProgressBar progressBar = null;
	}
	
	public class RequestInfo{
		public int requestId = 0;
		public int max_amount = 0;
		public int donated_amount = 0;
		public int donated_by_user_amount = 0;
		/// <summary>
		/// Per-user donation cap; CheckDonationsAmount only ever lowers it to the remaining
		/// capacity and nothing here raises it again.
		/// </summary>
		public int max_for_user_amount = 2;
		public int[] donated_nitro_by_current_user = new int[5]; 
	}
	
	/// <summary>
	/// Shape of the request JSON; LitJson maps it by member name, so these names must match the
	/// reply's keys.
	/// </summary>
	public class RequestData{
		public int userId;
		public int clanId;
		public int id;
		public int messageId;
		public int maxAmount;
		public int donatedAmount;
		public string expireTs;
	}
	
	public class DonatorData{
		public int id;
		public int requestId;
		public int userId;
		public int donatedAmount;
	}
	
	
	public float updateInterval;
	
	public int userId = 0;
	public int clanId = 0;

	public bool self = false;

	public string playerName;
	public string playerGang;
	public int playerGangSymbol = 0;
	public string playerRank;

	public GameObject playerMenu = null;

	public string message;
	public DateTime time;
	
	public bool nitroRequest = false;
	
	public UI ui = new UI ();
	public RequestInfo req = new RequestInfo ();

	/// <summary>
	/// Shows the shared player menu at the top-right corner of this entry's absolute bounds and
	/// points its ChatMenu at this author; does nothing when no menu is assigned.
	/// </summary>
	private void OnClick(){
		if (playerMenu == null)
			return;
		NGUITools.SetActive (playerMenu, true);
		Bounds bounds = NGUIMath.CalculateAbsoluteWidgetBounds (transform);
		playerMenu.transform.position = bounds.max;
		ChatMenu cm = playerMenu.GetComponent<ChatMenu>();
		cm.playerId = userId;
		cm.playerName = playerName;
		cm.refreshUI();
	}

	/// <summary>
	/// ui.name, ui.time, ui.message and ui.bottomAligned must be set; rank, gang and gangSymbol are
	/// optional.
	/// </summary>
	public void refreshUI(){
		ui.name.text = playerName;
		if (ui.rank != null)
			ui.rank.text = playerRank;
		if (ui.gang != null)
			ui.gang.text = playerGang;
		// With a gang, playerGangSymbol indexes GANG_ICON_LIST; without one, the symbol is hidden
		// rather than cleared.
		if (ui.gangSymbol != null)
			if (playerGang != null)
				ui.gangSymbol.spriteName = ClanServerHandler.GANG_ICON_LIST[playerGangSymbol];
			else
				NGUITools.SetActive(ui.gangSymbol.gameObject, false);
		ui.time.text = time.ToString();
		ui.message.text = message;

		// Moves the footer down by the message label's height so longer text pushes it lower; the
		// shift adds up, so each call moves it further.
		Bounds b = NGUIMath.CalculateRelativeWidgetBounds (transform, ui.message.transform);
		Vector3 lp = ui.bottomAligned.transform.localPosition;
		lp.y -= b.size.y;
		ui.bottomAligned.transform.localPosition = lp;
		
		b = NGUIMath.CalculateRelativeWidgetBounds (transform, transform.parent.transform);
		Bounds bb = NGUIMath.CalculateRelativeWidgetBounds (ui.bottomAligned.transform, transform.parent.transform);
		
		// The collider spans the entry's width, and its height runs from the parent's origin to
		// the top of the footer plus the footer's y scale; the cast requires a BoxCollider.
		BoxCollider bc = (BoxCollider)transform.GetComponent<Collider>();
		bc.size = new Vector3 (b.size.x, bb.max.y + ui.bottomAligned.transform.localScale.y, b.size.z);
		bc.center = new Vector3 (b.center.x, 0, bc.center.z);
	}
	
	/// <summary>
	/// Overwrites the time label every frame with the elapsed time, e.g. 90 minutes gives "1h 30m
	/// ago"; because it subtracts from UtcNow, time must be in UTC.
	/// </summary>
	void Update () {
		TimeSpan timeSpan = DateTime.UtcNow - time;
		ui.time.text = string.Format ("{0}h {1}m ago", (int)timeSpan.TotalHours, timeSpan.Minutes);
		
		if (nitroRequest) {
			updTime += Time.deltaTime;
			// While the entry is inactive, updTime keeps growing, so the first active frame polls
			// at once.
			if (gameObject.activeInHierarchy && updTime >= updateInterval) {
				refresh ();
				updTime = 0;
			}
		}
	}
	

	/// <summary>
	/// Unity's overloaded equality makes a destroyed component compare equal to null, so a second
	/// call does nothing.
	/// </summary>
	public void DestroyItself(){
		if (this != null)
			NGUITools.Destroy (gameObject);
	}

	public void ToggleDonatePopup (DonatePopupButton button){
		
	}

	// Use this for initialization
	void Start () {
		// Request entries start with the donate button hidden; only CheckDonationsAmount can show
		// it.
		if (nitroRequest){ 
			ui.donateButton.gameObject.SetActive (false);
			updTime = updateInterval;
		}
	}

	/// <summary>
	/// The setter redraws "donated/max" and the bar fraction, e.g. 3 of 5 gives 0.6; a max of zero
	/// shows a full bar instead of dividing by zero.
	/// </summary>
	public int DonatedAmount {
		get { return req.donated_amount; }
		set {
			req.donated_amount = value;
			ui.nitroAmount.text = string.Format ("{0}/{1}", req.donated_amount, req.max_amount);
			if (req.max_amount != 0){
				float donatedPercent = (float)req.donated_amount / (float)req.max_amount;
				ui.progressBar.setValue (donatedPercent);
				print (req.donated_amount + " / " + req.max_amount + " = " + donatedPercent);
			}
			else
				ui.progressBar.setValue (1);
		}
	}
	
	/// <summary>
	/// Own requests never show the button. Example: max 5 and donated 4 leave 1, so the cap of 2
	/// drops to 1; the button then shows only if this user has donated 0.
	/// </summary>
	private void CheckDonationsAmount(int value){
		print ("Got Donations Amount");
		req.donated_by_user_amount = value;
		if (self){
			ui.donateButton.gameObject.SetActive (false);
			return;
		}
		if (req.max_for_user_amount > req.max_amount - req.donated_amount)
			req.max_for_user_amount = req.max_amount - req.donated_amount;
		if (req.max_amount - req.donated_amount > 0 
			&& req.max_for_user_amount > 0 
			&& req.max_for_user_amount - req.donated_by_user_amount > 0)
			ui.donateButton.gameObject.SetActive (true);
		else
			ui.donateButton.gameObject.SetActive (false);
	}
	
	/// <summary>
	/// An empty reply counts as zero donated by this user; otherwise donatedAmount is read from the
	/// DonatorData JSON.
	/// </summary>
	public void gotDonationsAmount(WWW www){
			if (www.text == string.Empty){
				print ("text is empty");
				CheckDonationsAmount (0);
				return;
		}
		print ("GetDon = \n" + www.text);
		
		DonatorData data = JsonMapper.ToObject<DonatorData> (www.text);
		
		CheckDonationsAmount (data.donatedAmount);
	}
	
	public void refresh(){
		chatServerHandler.RefreshRequestNitroMessage(req.requestId, this);
	}
	
	/// <summary>
	/// Empty replies are ignored and "REMOVE" deletes the entry. A null or misformatted expireTs
	/// leaves expire_dt at DateTime(0), midnight of year 1.
	/// </summary>
	public void gotUpdateInfo(WWW www){
		if (www.text == string.Empty)
			return;
		print ("ChatReq = \n" + www.text);
		
		if (www.text == "REMOVE"){
			Remove ();
			return;
		}
		
		RequestData data = JsonMapper.ToObject<RequestData> (www.text);
		
		req.max_amount = data.maxAmount;
		req.donated_amount = data.donatedAmount;
		System.Globalization.CultureInfo enUS = System.Globalization.CultureInfo.InvariantCulture;
		string dtFormat = "yyyy-MM-dd HH:mm:ss";
		DateTime tmpDT = new DateTime (0);
		if (data.expireTs != null)
		try{
				tmpDT = DateTime.ParseExact (data.expireTs, dtFormat, enUS);
		}
		catch (FormatException fe){
				print ("wrong format");
		}
		else{
			Debug.LogError("expireTS == NULL");
		}
		expire_dt = tmpDT;
		Debug.Log(req.donated_amount+" / "+req.max_amount);
		// Resetting updTime restarts the poll interval from this reply, and assigning through
		// DonatedAmount redraws the label and bar.
		updTime = 0;
		DonatedAmount = req.donated_amount;
		if (!self)
			chatServerHandler.RefreshDonationsAmount(req.requestId, this);
		
	}
	
	/// <summary>
	/// Requires chatMessageManager, which AddMessage sets only for request entries; the grid is
	/// repositioned to close the gap.
	/// </summary>
	public void Remove (){
		DestroyItself ();
		chatMessageManager.parent.Reposition ();
	}
}
