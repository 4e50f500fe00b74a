/*
 * Form state for creating or editing a clan. RefreshUI pushes the fields into the widgets, and
 * RefreshData pulls the typed text back. The type and respect steppers keep their values within
 * limits. fillSrvClan merges the form into a clan object, which Save or Create sends to
 * serverHandler.
 */
using System;
using UnityEngine;

public class ClanEditor : MonoBehaviour{
	[Serializable]
	public class UI{
		public UIInput nameInput = null;
		public UIInput desciptionInput = null;
		public UILabel nameLabel = null;
		public UILabel typeLabel = null;
		public UILabel minRespectLabel = null;
		public UISprite symbolSprite = null;
		public string[] types = new string[]{"Anyone can join", "Invite only"};
		
	}
	
	public ClanServerHandler serverHandler=null;
	
	public int id = 0;
	public string name;
	public string description;
	public int type = 0;
	public int minRespect = 0;
	public int minRespectRestriction = 0;
	public UI ui = new UI();
	
	public int respectInterval = 100;
	
	public int maxRespectRestriction = 3000;

	// Use this for initialization
	void Awake () {
		RefreshUI ();
	}
	
	public void RefreshUI(){
		ui.nameInput.text = name;
		ui.nameLabel.text = name;
		ui.desciptionInput.text = description;
		ui.typeLabel.text = ui.types[type];
		ui.minRespectLabel.text = minRespect.ToString();
	}

	public void RefreshData(){
		name = ui.nameInput.text;
		
		description = ui.desciptionInput.text;
	}
	
	public void RefreshFromCurrent(){
		SrvClan clan = serverHandler.currentClan;
		name = clan.name;
		description = clan.description;
		id = clan.id;
		type = clan.type;
		minRespect = clan.requiredRespect;
		RefreshUI ();
	}
	
	/// <summary>
	/// Steps the type by one and ignores moves outside 0 to types.Length - 1.
	/// </summary>
	public void ChangeGangType(bool next){
		int t = type + (next ? 1 : -1);
		if (t < 0 || t >= ui.types.Length)
			return;
		type = t;
		ui.typeLabel.text = ui.types[t];
	}
	
	/// <summary>
	/// Steps by respectInterval within the range minRespectRestriction to maxRespectRestriction;
	/// e.g. 2950 plus 100 gives 3050, which is over 3000, so the value stays 2950.
	/// </summary>
	public void ChangeRequiredRespect(bool increase){
		int newMinRespect = minRespect + (increase ? respectInterval : -respectInterval);
		if (newMinRespect < minRespectRestriction || newMinRespect > maxRespectRestriction)
			return;
		
		minRespect = newMinRespect;
		ui.minRespectLabel.text = newMinRespect.ToString ();
	}
	
	/// <summary>
	/// Reuses currentClan when there is one, so the edits change that object in place before it is
	/// sent; id and symbol are not set here.
	/// </summary>
	public SrvClan fillSrvClan(){
		SrvClan clan = serverHandler.currentClan != null ? serverHandler.currentClan : new SrvClan();
		RefreshData ();
		clan.name = name;
		clan.description = description;
		clan.requiredRespect = minRespect;
		clan.type = type;

		return clan;
	}
	
	public void Save(){
		serverHandler.editClan (fillSrvClan ());
	}
	
	public void Create(){
		serverHandler.createClan (fillSrvClan ());
	}
}
