/*
 * Keeps a saved record of which cash drops have been collected, and pays out their rewards. The
 * record maps each drop's GameObject name to whether the drop is still enabled. It is held in
 * memory and written whole as JSON to a single MGData cell after every change. Awake loads the map
 * and publishes the instance as the static Singleton, and every static member goes through that
 * instance, so Awake must run before any of them is called. Start builds the notification panel
 * that Succeed later uses to announce the cash found.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class DropsManager : MonoBehaviour 
{
	public Camera _UICamera;
	
	public GameObject notificationUIPrefab;
	NotificationUI _notificationUI;
	public float notificationFadeInSpeed = 1;
	public float notificationFadeOutSpeed  = 1;
	public float notificationDisplayTime = 3;
	
	public TopPanel topPanel;

    public static DropsManager Singleton { get; private set; }
	
	/// <summary>
	/// Together with row 0, this table name and field name locate the one cell that holds the whole
	/// map.
	/// </summary>
	private string Drops_Manager_Table_Name = "Drops_Manager_Table";
	private string Drops_Manager_Table_Field_Name = "Drops";
	Dictionary<string, bool> _data = new Dictionary<string, bool>();
	public Dictionary<string, bool> getData()
	{
	  // Passes the JSON of an empty map as the cell's default value, then parses whatever string
	  // comes back into a fresh map.
	  return JsonMapper.ToObject<Dictionary<string, bool>>(MGData.getCell(Drops_Manager_Table_Name, 0, Drops_Manager_Table_Field_Name, JsonMapper.ToJson(new Dictionary<string, bool>())).value);
	}
	
	public void saveData()
	{
	  MGData.setCell(Drops_Manager_Table_Name, 0, Drops_Manager_Table_Field_Name, JsonMapper.ToJson(_data));
	}
	
	public static void Reset()
	{
		Singleton._data = new Dictionary<string, bool>();
		Singleton.saveData();
	}
	
	/// <summary>
	/// Inserts or overwrites the flag for a name and saves at once, so drops that share a
	/// GameObject name also share one flag.
	/// </summary>
	public static void setTriggerData(string _gameObjectName, bool _enabled)
	{
		if(!Singleton._data.ContainsKey(_gameObjectName))
			Singleton._data.Add(_gameObjectName, _enabled);
		else
			Singleton._data[_gameObjectName] = _enabled;
		
		Singleton.saveData();
	}
	
	public static bool isTriggerEnabled(string _gameObjectName)
	{	
		// A name that was never recorded counts as enabled, so a fresh save shows every drop.
		return !Singleton._data.ContainsKey(_gameObjectName)? true : Singleton._data[_gameObjectName];
	}

	// Use this for initialization
	void Start () {
		
		if(notificationUIPrefab && _UICamera)
		{
			// The panel is created at the camera's pose, parented to the camera at unit scale, and
			// stays inactive until show turns it on.
			GameObject _instance = (GameObject)Object.Instantiate(notificationUIPrefab ,_UICamera.transform.position, _UICamera.transform.rotation);
			_notificationUI = _instance.GetComponent<NotificationUI>();
			
			_notificationUI.transform.parent = _UICamera.transform;
			_notificationUI.transform.localScale = Vector3.one;
			_notificationUI.gameObject.SetActive(false);
			
			_notificationUI.fadeInSpeed = notificationFadeInSpeed;
			_notificationUI.fadeOutSpeed = notificationFadeOutSpeed;
			_notificationUI.displayTime = notificationDisplayTime;
		}
		
	}
	
	void Awake()
	{
	  Singleton = this;
	  
	  _data = getData();
	}
	
	public static void Succeed(DropsReward _reward)
	{
		Singleton._notificationUI.show("YOU FOUND CASH!", _reward.cash + ",-", "success");
		
		
		// The reward is a float and is truncated to int here, so a reward of 1000.9 adds 1000.
		GameManager.Player.cash += (int)_reward.cash;
	}
}
