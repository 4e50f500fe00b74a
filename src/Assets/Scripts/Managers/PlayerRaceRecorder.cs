/*
 * Records the player's car over one race and submits the result. Race start and end events, heard
 * while the component is enabled, bracket the recording. Start fills car and level details into
 * raceData and opens the canRecord gate, Update samples the car each frame, and the end event
 * closes the gate, stamps the finish time and saves. Hits reported by the car's CrashHandler are
 * counted only while recording, and that count sets the aggression type and level sent along with
 * the race, leaderboard and car data.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using CodeStage.AntiCheat.ObscuredTypes;
using System;

public class PlayerRaceRecorder : MonoBehaviour
{

    public float totalAmountApplyedDamage;
    bool canRecord = false;
	public WARaceRecordData raceData = new WARaceRecordData();
	/// <summary>
	/// saveRecordedData decrements this and returns once it is below 1, so with the initial 1 only
	/// the first race end on this component submits data.
	/// </summary>
	private int saveExecuteCount = 1;

    /// <summary>
    /// Stored as JSON under one ObscuredPrefs key, and an absent key reads as "[]", an empty list.
    /// Each get builds a new list, so changes to it are kept only by assigning it back.
    /// </summary>
    public static List<WARaceRecordData> RecordedDatas
    {
        get 
        {
            return LitJson.JsonMapper.ToObject<List<WARaceRecordData>>(ObscuredPrefs.GetString("PlayerRaceRecorder_Recorded_Datas","[]"));
        }
        set
        {
            ObscuredPrefs.SetString("PlayerRaceRecorder_Recorded_Datas", LitJson.JsonMapper.ToJson(value));

        }
    }

    private void OnEnable()
    {
        Events.instance.AddListener<StartRaceEvent>(OnStartRace);
        Events.instance.AddListener<OnRaceEndEvent>(OnRaceEnd);
        Events.instance.AddListener<NitroStartEvent>(OnNitroStart);
        Events.instance.AddListener<NitroStopEvent>(OnNitroStop);

    }

    private void OnDisable()
    {
        Events.instance.RemoveListener<StartRaceEvent>(OnStartRace);
        Events.instance.RemoveListener<OnRaceEndEvent>(OnRaceEnd);
        Events.instance.RemoveListener<NitroStartEvent>(OnNitroStart);
        Events.instance.RemoveListener<NitroStopEvent>(OnNitroStop);

    }

    /// <summary>
    /// Adds one per hit rather than the damage value, and copies the running count into the
    /// aggression mapper.
    /// </summary>
    void OnPlayerHitOther(float damage, GameObject otherObject)
    {
        if (!canRecord)
            return;

        totalAmountApplyedDamage+=1;

        AsyncManager.Singleton.agressionSettings.agressionTypeMaper.damageCount = totalAmountApplyedDamage;
    }

    void OnStartRace(StartRaceEvent e)
    {
        // Subscribes on the car present now, and OnRaceEnd unsubscribes from whichever car is
        // present then.
        GameManager.Player.car.GetComponent<CrashHandler>().OnPlayerHitOther += OnPlayerHitOther;

        totalAmountApplyedDamage = 0;
		StartRace();
        // The gate opens only after StartRace has filled the car and level fields, so Update never
        // samples before they are set.
        canRecord = true;
    }

    void OnRaceEnd(OnRaceEndEvent e)
    {
        canRecord = false;
        raceData.finishTime = TimerUI.CurrentTime;

        if (!ZalreLia.Utilities.Util.IsNetworkAvailable())
        {
            Debug.Log("PlayerRaceRecorder: NO NETWORK!!!!");
            AsyncManager.Singleton.ReturnToGarage();
        }

		saveRecordedData();
        GameManager.Player.car.GetComponent<CrashHandler>().OnPlayerHitOther -= OnPlayerHitOther;
    }

    void OnNitroStart(NitroStartEvent e)
    {
        if (!GameManager.IsPlayerGameObject(e.sender.gameObject))
            return;

        raceData.addNitro(e.sender, true);
    }

    void OnNitroStop(NitroStopEvent e)
    {
        if (!GameManager.IsPlayerGameObject(e.sender.gameObject))
            return;
    }

    void Update()
    {
        if (!canRecord)
            return;

        raceData.record(GameManager.Player.car);
    }

	private void saveRecordedData()
	{
		if (saveExecuteCount < 1)
			return;

		saveExecuteCount--;

		// Reuses an AzureUserAuthentication from the scene or creates one on a new GameObject,
		// then calls Authenticate in both cases.
		var azureAuth = UnityEngine.Object.FindObjectOfType<AzureUserAuthentication>();
		if (azureAuth != null)
			azureAuth.Authenticate();
		else
		{
			var go = new GameObject("AzureUserAuthentication");
			azureAuth = go.AddComponent<AzureUserAuthentication>();
			azureAuth.Authenticate();
		}
		// Aggression comes from the hit count reset at race start, so it reflects only this race.
		raceData.agressionType = (int)AsyncManager.Singleton.agressionSettings.agressionTypeMaper.getAgressionType(totalAmountApplyedDamage);
		raceData.agressionLevel = AsyncManager.Singleton.agressionSettings.agressionTypeMaper.getAgressionLevel(totalAmountApplyedDamage);

		this.AddRaceData ();
		this.AddLeaderboardData ();
		this.AddCarData ();

		// Race points use the score computed locally from raceData, not any server reply.
		GameManager.Player.car.racePoints = raceData.getLeaderboardData().score.Value;
	}

	public void AddRaceData()
	{
		AzureWebAppApiManager.Singleton.AddRaceData (this.raceData, OutputAddRaceData<WARaceRecordData>);
	}

	public void AddLeaderboardData()
	{
		WALeaderboardData leaderboardData = this.raceData.getLeaderboardData ();
		AzureWebAppApiManager.Singleton.AddLeaderboardData (leaderboardData , OutputAddLeaderboardData<WALeaderboardData>);
	}

	public void AddCarData()
	{
		WAPlayerBestCarData playerBestCarData = this.raceData.getPlayerBestCarData ();
		AzureWebAppApiManager.Singleton.AddCarData (playerBestCarData , OutputAddCarData<WAPlayerBestCarData>);
	}

	private void OutputAddCarData<T>(T data, string error)
	{
	}

	private void OutputAddLeaderboardData<T>(T data , string error)
	{

	}

	private void OutputAddRaceData<T>(T data , string error)
	{


	}

	private void StartRace()
	{
		raceData.uniqueIdentifier = PlayerLocalData.UniqueIdentifier;
		raceData.levelID = LevelManager.CurrentLevelData.ID;
		raceData.carName = GameManager.Player.car.fullName;
		raceData.carTier = GameManager.Player.car.tier.ToString ();
		raceData.carPower = GameManager.Player.car.getHP ();
		raceData.carGrip = GameManager.Player.car.getGrip (0);
		raceData.carFriction = GameManager.Player.car.getGripFriction ();
		raceData.motorMax = GameManager.Player.car.getEngineMotorMax (0);

		// A car with no selected skin is stored with an empty skin id.
		raceData.carSkinId = GameManager.Player.car.pattern.getSelectedCarSkin() == null? string.Empty : GameManager.Player.car.pattern.getSelectedCarSkin ().id;
	}


}
