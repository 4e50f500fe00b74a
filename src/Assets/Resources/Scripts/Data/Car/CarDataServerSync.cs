/*
 * Keeps the current player's rows in the local "player_car" table in step with the server.
 * UpdateDataOnServer gathers those rows into a car-name to CarData dictionary, serialises it to
 * JSON and sends it in the request path. GetDataFromServer asks for the stored data, and
 * ApplyServerData replaces the player's local rows with the response. It then saves the database
 * and runs OnEnter on each registered UI action.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class CarDataServerSync : ServerBehaviour {
	
	/// <summary>
	/// Actions whose OnEnter runs after server data is applied and saved; when null, nothing runs.
	/// </summary>
	public List<Action> updateUiActions;

	
	public void UpdateDataOnServer() {
		MGDataTable table = MGData.db.getTable("player_car");
		string uId = PlayerLocalData.ID;
		MGRow[] rows = table.getRows(new MGCell[] { new MGCell("player_car_player_id", uId) });
		
		Dictionary<string, CarData> cardData = new Dictionary<string, CarData>();
		foreach (MGRow row in rows) {
			// Dictionary.Add throws ArgumentException if two of the player's rows share a car
			// name, which aborts the upload.
			cardData.Add(row.getCell("player_car_car_name").value, JsonMapper.ToObject<CarData>(row.getCell("player_car_car_data").value));
		}
		
		string d = JsonMapper.ToJson(cardData);
		string userKey = ObscuredPrefs.GetString("ServerUserKey");
		
		string url = string.Format("carData/update/{0}/{1}", userKey, d);
		// No callback is given, so the server's reply to the upload is not read here.
		sendServerRequest(url);
	}

	public void GetDataFromServer() {
		string userKey = ObscuredPrefs.GetString("ServerUserKey");
		string s = string.Format("carData/{0}/", userKey);
		
		sendServerRequest(s, ApplyServerData);
	}
	
	private void ApplyServerData(WWW www) {
		string resp = www.text;
		Debug.Log(resp);
		
		Dictionary<string, CarData> cardData = JsonMapper.ToObject<Dictionary<string, CarData>>(resp);
		
		MGDataTable table = MGData.db.getTable("player_car");
		string uId = PlayerLocalData.ID;
		// Deleting every existing row for this player first makes the response a full replacement:
		// a car missing from the server data is dropped locally.
		foreach (MGRow row in table.getRows("player_car_player_id", uId)) {
			table.removeRow(row.index);
		}
		
		foreach (KeyValuePair<string, CarData> c in cardData) {
			MGRow r = new MGRow();
			MGCell cell = new MGCell("player_car_player_id", uId);
			r.addCell(cell);
			
			cell = new MGCell("player_car_car_name", c.Key);
			r.addCell(cell);
			
			cell = new MGCell("player_car_car_data", JsonMapper.ToJson(c.Value));
			r.addCell(cell);
			
			table.addRow(r);
		}
		
		// Saving after all rows are added means the stored table holds the complete response.
		MGData.Save(MGData.db);
		
		Car car = GameManager.Player.car;
		Debug.Log(JsonMapper.ToJson(car.getData()));
		if(updateUiActions != null) {
			foreach(Action a in updateUiActions) {
				a.OnEnter();
			}
		}
	}
}
