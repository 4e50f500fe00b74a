/*
 * Runs the scene's EventPlayer steps one at a time in list order and drives mission UI from bus
 * events. Start waits until the end of the first frame, has ConfigDataManager fill this component
 * for the current level's ID, then starts players[0]. next and jump events then move currentIndex
 * and start the player there. The listeners stay registered only while the component is enabled.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class EventPlayerManager : MonoBehaviour 
{
	public int lastID = 0;

	//Main list of events
	public List<EventPlayer> players = new List<EventPlayer>();
	
	/// <summary>
	/// Index of the running player; once it reaches players.Count, startEvent and endEvent do
	/// nothing, which ends the sequence.
	/// </summary>
	private int currentIndex = 0;
	
	//when the event starts
	private void Start()
	{
		StartCoroutine( waitEndOfTheFrame() );
	}

	IEnumerator waitEndOfTheFrame()
	{
		yield return new WaitForEndOfFrame();

		ConfigDataManager.Singleton.setData(this, LevelManager.CurrentLevelData.ID );

		startEvent();
	}
	
	/// <summary>
	/// Advances without calling end on the current player.
	/// </summary>
	public void next()
	{
		currentIndex++;
		
		startEvent();
	}
	
	private void startEvent()
	{
		if(currentIndex < players.Count)
		{
			// Assigned before start so the player's completion calls reach this manager.
			players[currentIndex].parent = this;
			players[currentIndex].start();	
		}
	}

	private void endEvent()
	{
		if(players.Count > currentIndex)
		{
			players[currentIndex].end();	
		}
	}
	
	public void OnEnable()
	{
		Events.instance.AddListener<EventPlayerJumpEvent>( OnEventPlayerJump );
		
		Events.instance.AddListener<MissionResultUIEvent>( OnMissionResultUI );
		
		Events.instance.AddListener<MissionPreviewUIEvent>( OnMissionPreviewUI );
		
		Events.instance.AddListener<MissionTextEvent>( OnMissionTextEvent );
	}
	
	public void OnDisable()
	{
		Events.instance.RemoveListener<EventPlayerJumpEvent>( OnEventPlayerJump );
		
		Events.instance.RemoveListener<MissionResultUIEvent>( OnMissionResultUI );
		
		Events.instance.RemoveListener<MissionPreviewUIEvent>( OnMissionPreviewUI );

		Events.instance.RemoveListener<MissionTextEvent>( OnMissionTextEvent );
	}

	/// <summary>
	/// A target of -1 means no jump and is ignored. Otherwise the current player is ended and
	/// players[to - 1] is started, so to is one-based.
	/// </summary>
	private void OnEventPlayerJump( EventPlayerJumpEvent e )
	{
		if( e.to != -1 )
		{
			endEvent();
			
			currentIndex = e.to  - 1;

			startEvent();
		}
	}
	
	private void OnMissionResultUI( MissionResultUIEvent e )
	{
		StartCoroutine( ieOnMissionResultUI(e) );
	}

	/// <summary>
	/// Takes player control and sets the camera before the result UI appears. Failures and
	/// successes wait for separate delays from MissionResultUI timing, and the result is assigned
	/// and refreshed one frame after the UI is activated. levelEnding is always set, and
	/// levelFailed only for the two fail results.
	/// </summary>
	IEnumerator ieOnMissionResultUI( MissionResultUIEvent e )
	{
		CameraManager.Zoom.play( 0 );
		
		GameManager.Player.controlOff();
		
		GameManager.Player.car.GetComponent<CruiseCamera>().state = CruiseCamera.State.Orbit;

		GameManager.stopCops = true;

		MissionPreviewUI.MissionInfo mission = new MissionPreviewUI.MissionInfo();

		LevelData ld = new LevelData();

		bool tempLevel = LevelManager.isLevelPlayed( ld.ID );

		if( e.result == MissionResultUI.Result.FailByDamage || e.result == MissionResultUI.Result.FailByTime )
		{
			if( tempLevel )
			{
				Debug.Log("<color=green>Unity Event</color>Mission_Result Mission_Failed");

			}else{
				Debug.Log("<color=green>Unity Event</color>Mission_Result Mission_Success");
			}

			yield return new WaitForSeconds( MissionResultUI.Singleton.timing.showingFailUiDelay );

		}else{
			
			Debug.Log("<color=green>Unity Event</color>Mission_Result Mission_Complete");
			
			yield return new WaitForSeconds( MissionResultUI.Singleton.timing.showingSuccessUiDelay );
			
		}

		NGUITools.SetActive( MissionResultUI.Singleton.gameObject, true );

		yield return new WaitForEndOfFrame();

		MissionResultUI.Singleton.result = e.result;

		MissionResultUI.Singleton.RefreshUI();

		if( MissionResultUI.Singleton.result == MissionResultUI.Result.FailByTime || MissionResultUI.Singleton.result ==  MissionResultUI.Result.FailByDamage )
		{
			GameManager.levelFailed = true;
		}

		GameManager.levelEnding = true;
	}

	/// <summary>
	/// Replaces any earlier missions with the single one from the event and updates the UI before
	/// activating it.
	/// </summary>
	private void OnMissionPreviewUI( MissionPreviewUIEvent e )
	{
		MissionPreviewUI m = e.missionPreviewUI;
		
		m.missions.Clear();
		
		m.missions.Add( e.missionInfo );
		
		m.payout = e.payout;
		
		m.usePause = e.usePause;

		m.hasStars = e.hasStars;
		
		m.UpdateUI();
		
		NGUITools.SetActive( m.gameObject, true );
	}

	private void OnMissionTextEvent( MissionTextEvent e )
	{
		MissionText.Singleton.animate = e.animate;
		
		MissionText.Singleton.showText( e.text, e.duration );
	}
}
