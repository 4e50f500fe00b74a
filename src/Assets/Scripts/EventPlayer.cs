/*
 * Holds the serializable pieces of one scripted event step. CheckEvents picks one completion check
 * by its type string, and TriggerEvents picks one game event to raise; the check classes follow. A
 * check's start subscribes to one event on Events.instance and its end unsubscribes. When the
 * check's condition is met, it sets isDone and calls done on its CheckEvents parent, which
 * forwards to the owning EventPlayer, with canJump true only when jumpTo is -1. It then raises an
 * EventPlayerJumpEvent carrying jumpTo. A check's parent must be set before start;
 * CheckEvents.start does this for the selected check.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Holds one instance of each check type, but only the one named by CheckEventType is started,
/// ended or counted; the rest stay idle.
/// </summary>
[Serializable]
public class CheckEvents
{
	/// <summary>
	/// Back reference to the owning EventPlayer, excluded from serialization, so it must be
	/// assigned at runtime before start or done runs, since both dereference it.
	/// </summary>
	[NonSerialized]
	public EventPlayer parent = null;

	/// <summary>
	/// Must match one of the case labels in start and end exactly; any other value makes both do
	/// nothing, so no listener is added and totalToCheck is not incremented.
	/// </summary>
	public string CheckEventType = "CheckDestroyedCarEvent";
	
	public CheckDestroyedCarEvent checkDestroyedCarEvent = new CheckDestroyedCarEvent();

	public CheckTargetPointReachedEvent checkTargetPointReachedEvent = new CheckTargetPointReachedEvent();

	public CheckTimerTimeoutEvent checkTimerTimeoutEvent = new CheckTimerTimeoutEvent();
	
	public CheckOnTriggerEnterEvent checkOnTriggerEnterEvent = new CheckOnTriggerEnterEvent();
	
	public CheckUIDialogActionEvent checkUIDialogActionEvent = new CheckUIDialogActionEvent();
	
	public CheckUICountDownEndEvent checkUICountDownEndEvent = new CheckUICountDownEndEvent();
	
	public CheckOnRaceEndEvent checkOnRaceEndEvent = new CheckOnRaceEndEvent();
	
	public CheckFaderFadeOutCompletedEvent checkFaderFadeOutCompletedEvent = new CheckFaderFadeOutCompletedEvent();
	
	/// <summary>
	/// Wires the selected check to this wrapper, starts it, and counts it toward
	/// parent.totalToCheck only when jumpTo is -1, meaning the check keeps play in sequence instead
	/// of redirecting it. Each call increments totalToCheck again, so repeated calls count the same
	/// check more than once.
	/// </summary>
	public void start()
	{
		switch(CheckEventType)
		{
			case "CheckDestroyedCarEvent":
				checkDestroyedCarEvent.parent = this;
				checkDestroyedCarEvent.start();
				if( checkDestroyedCarEvent.jumpTo == -1 )
				{
					parent.totalToCheck++;
				}
				break;
				
			case "CheckTargetPointReachedEvent":
				checkTargetPointReachedEvent.parent = this;
				checkTargetPointReachedEvent.start();
				if( checkTargetPointReachedEvent.jumpTo == -1 )
				{
					parent.totalToCheck++;
				}
				break;
				
			case "CheckTimerTimeoutEvent":
				checkTimerTimeoutEvent.parent = this;
				checkTimerTimeoutEvent.start();
				if( checkTimerTimeoutEvent.jumpTo == -1 )
				{
					parent.totalToCheck++;
				}
				break;
				
			case "CheckOnTriggerEnterEvent":
				checkOnTriggerEnterEvent.parent = this;
				checkOnTriggerEnterEvent.start();
				if( checkOnTriggerEnterEvent.jumpTo == -1 )
				{
					parent.totalToCheck++;
				}
				break;	
				
			case "CheckUIDialogActionEvent":
				checkUIDialogActionEvent.parent = this;
				checkUIDialogActionEvent.start();
				if( checkUIDialogActionEvent.jumpTo == -1 )
				{
					parent.totalToCheck++;
				}
				break;			
			
			case "CheckUICountDownEndEvent":
				checkUICountDownEndEvent.parent = this;
				checkUICountDownEndEvent.start();
				if( checkUICountDownEndEvent.jumpTo == -1 )
				{
					parent.totalToCheck++;
				}
				break;
				
			case "CheckOnRaceEndEvent":
				checkOnRaceEndEvent.parent = this;
				checkOnRaceEndEvent.start();
				if( checkOnRaceEndEvent.jumpTo == -1 )
				{
					parent.totalToCheck++;
				}
				break;
				
			case "CheckFaderFadeOutCompletedEvent":
				checkFaderFadeOutCompletedEvent.parent = this;
				checkFaderFadeOutCompletedEvent.start();
				if( checkFaderFadeOutCompletedEvent.jumpTo == -1 )
				{
					parent.totalToCheck++;
				}
				break;												
		}
	}
	
	/// <summary>
	/// Only unsubscribes the selected check; nothing here resets isDone, so a finished check stays
	/// finished.
	/// </summary>
	public void end()
	{
		switch(CheckEventType)
		{
			case "CheckDestroyedCarEvent":
				checkDestroyedCarEvent.end();
				break;

			case "CheckTargetPointReachedEvent":
				checkTargetPointReachedEvent.end();
				break;				

			case "CheckTimerTimeoutEvent":
				checkTimerTimeoutEvent.end();
				break;
				
			case "CheckOnTriggerEnterEvent":
				checkOnTriggerEnterEvent.end();
				break;	
				
			case "CheckUIDialogActionEvent":
				checkUIDialogActionEvent.end();
				break;	
				
			case "CheckUICountDownEndEvent":
				checkUICountDownEndEvent.end();
				break;

			case "CheckOnRaceEndEvent":
				checkOnRaceEndEvent.end();
				break;
				
			case "CheckFaderFadeOutCompletedEvent":
				checkFaderFadeOutCompletedEvent.end();
				break;									
		}
	}
	
	/// <summary>
	/// Called by the active check on completion; canJump passes straight through to the owning
	/// EventPlayer.
	/// </summary>
	public void done( bool canJump = true )
	{
		parent.done( canJump );
	}
}

/// <summary>
/// Holds one instance of each raisable event; trigger raises only the one named by
/// TriggerEventType.
/// </summary>
[Serializable]
public class TriggerEvents
{
	public TriggerOn triggerOn = TriggerOn.End;
	public enum TriggerOn
	{
		Start = 0,
		End = 1
	}

	/// <summary>
	/// An unmatched name makes trigger raise nothing; the default matches the first case.
	/// </summary>
	public string TriggerEventType = "PlayerControleEvent";

	public PlayerControleEvent playerControleEvent = new PlayerControleEvent();

	public TimerStartEvent timerStartEvent = new TimerStartEvent();

	public TimerStopEvent timerStopEvent = new TimerStopEvent();

	public SpawnChasersEvent spawnChasersEvent = new SpawnChasersEvent();

	public StopChasersEvent stopChasersEvent = new StopChasersEvent();

	public TargetPointEvent targetPointEvent = new TargetPointEvent();

	public MissionResultUIEvent missionResultUIEvent = new MissionResultUIEvent();

	public MissionPreviewUIEvent missionPreviewUIEvent = new MissionPreviewUIEvent();

	public MissionTextEvent missionTextEvent = new MissionTextEvent();											   	

	public TargetPointGroupEvent targetPointGroupEvent = new TargetPointGroupEvent();

	public DealDamageEvent dealDamageEvent = new DealDamageEvent();
	
	public AIEscaperManuallyPlaceableEvent aiEscaperManuallyPlaceableEvent = new AIEscaperManuallyPlaceableEvent();
	
	public UIShowDialogEvent uiShowDialogEvent = new UIShowDialogEvent( string.Empty , "[Your Title]" , "[The text]" , "Sprite_Mission_Character01" , "[Character Name]" , true , "Go!" , false , "Cancel" , string.Empty , 0f , true );
	
	public UICountDownEvent uiCountDownEvent = new UICountDownEvent( UICountDownEvent.Action.Show );
	
	public StartRaceEvent startRaceEvent = new StartRaceEvent();
	
	public UIShowReceResultEvent uiShowReceResultEvent = new UIShowReceResultEvent();
	
	public SetLapCountEvent setLapCountEvent = new SetLapCountEvent();
	
	public StopAIBossesEvent stopAIBossesEvent = new StopAIBossesEvent();
	
	public AudioFaderEvent audioFaderEvent = new AudioFaderEvent();
	
	public RestartLevelEvent restartLevelEvent = new RestartLevelEvent();

	/// <summary>
	/// Exactly one of start and end fires per instance: with TriggerOn.Start the event is raised
	/// when the step begins, and with TriggerOn.End when it finishes.
	/// </summary>
	public void start()
	{
		if( triggerOn == TriggerOn.Start)
		{
			trigger();
		}
	}

	public void end()
	{
		if( triggerOn == TriggerOn.End)
		{
			trigger();
		}		
	}

	/// <summary>
	/// Dispatches the configured event object through the global Events.instance bus;
	/// EventPlayerManager listens for MissionResultUIEvent, MissionPreviewUIEvent and
	/// MissionTextEvent.
	/// </summary>
	public void trigger()
	{
		switch(TriggerEventType)
		{
			case "PlayerControleEvent":
				Events.instance.Raise( playerControleEvent );
				break;
			case "TimerStartEvent":
				Events.instance.Raise( timerStartEvent );
				break;
			case "TimerStopEvent":
				Events.instance.Raise( timerStopEvent );
				break;
			case "SpawnChasersEvent":
				Events.instance.Raise( spawnChasersEvent );
				break;
				
			case "StopChasersEvent":
				Events.instance.Raise( stopChasersEvent );
				break;

			case "TargetPointEvent":
				Events.instance.Raise( targetPointEvent );
				break;

			case "MissionResultUIEvent":
				Events.instance.Raise( missionResultUIEvent );
				break;

			case "MissionPreviewUIEvent":
				Events.instance.Raise( missionPreviewUIEvent );
				break;

			case "MissionTextEvent":
				Events.instance.Raise( missionTextEvent );
				break;				

			case "TargetPointGroupEvent":
				Events.instance.Raise( targetPointGroupEvent );
				break;
				
			case "DealDamageEvent":
				Events.instance.Raise( dealDamageEvent );
				break;
				
			case "AIEscaperManuallyPlaceableEvent":
				Events.instance.Raise( aiEscaperManuallyPlaceableEvent );
				break;
				
			case "UIShowDialogEvent":
				Events.instance.Raise( uiShowDialogEvent );
				break;
				
			case "UICountDownEvent":
				Events.instance.Raise( uiCountDownEvent );
				break;
				
			case "StartRaceEvent":
				Events.instance.Raise( startRaceEvent );
				break;
				
			case "UIShowReceResultEvent":
				Events.instance.Raise( uiShowReceResultEvent );
				break;
				
			case "SetLapCountEvent":
				Events.instance.Raise( setLapCountEvent );
				break;
				
			case "StopAIBossesEvent":
				Events.instance.Raise( stopAIBossesEvent );
				break;
				
			case "AudioFaderEvent":
				Events.instance.Raise( audioFaderEvent );
				break;
				
			case "RestartLevelEvent":
				Events.instance.Raise( restartLevelEvent );
				break;
		}
	}
}

/// <summary>
/// Base for the checks; subclasses subscribe in start, unsubscribe in end, and test isDone first so
/// events arriving after completion are ignored.
/// </summary>
[Serializable]
public class CheckEvent
{
	[NonSerialized]
	public CheckEvents parent;

	/// <summary>
	/// Latched to true on completion; the code here never clears it.
	/// </summary>
	public bool isDone = false;
	
	/// <summary>
	/// -1 keeps play in sequence; any other value is sent in EventPlayerJumpEvent, and
	/// EventPlayerManager then starts players[jumpTo - 1], so jumpTo 3 resumes at players[2].
	/// </summary>
	public int jumpTo = -1;
	
	public int JumpToID = -1;
	
	public virtual void start()
	{}

	public virtual void end()
	{}
}


[Serializable]
public class CheckDestroyedCarEvent : CheckEvent
{
	public Type type = Type.Parked;
	
	public enum Type
	{
		Civ = 0,
		Chaser = 1,
		Escaper = 2,
		Parked = 3,
		ParkedCronies = 4,
		Player = 5,
		Target = 6
	}
	
	public bool destroyedByPlayer = true;
	
	/// <summary>
	/// Counts destroyed objects found in targets; only Type.Target uses it.
	/// </summary>
	public int destroyedTargetCount = 0;
	
	/// <summary>
	/// Configured as the number of new destructions required; calcCount turns it into an absolute
	/// threshold on the tracker's running total.
	/// </summary>
	public int count = 3;

	public List<GameObject> targets = new List<GameObject>();

	/// <summary>
	/// calcCount runs before subscribing, so the threshold is fixed against the totals at the
	/// moment the check begins.
	/// </summary>
	public override void start()
	{
		calcCount();
		
		Events.instance.AddListener<CarDestroyedEvent>( OnCarDestroyedEvent );
	}

	public override void end()
	{
		Events.instance.RemoveListener<CarDestroyedEvent>( OnCarDestroyedEvent );
	}
	
	/// <summary>
	/// For the counting types, the handler ignores the event's payload and rereads the tracker
	/// total for the chosen category and source whenever any car is destroyed.
	/// </summary>
	private void OnCarDestroyedEvent( CarDestroyedEvent e )
	{
		if( isDone) return;
		
		switch( type )
		{
			case Type.Civ:

				if( destroyedByPlayer )
				{
					if( EventTrackingManager.Singleton.totalCivCarDestroyedByPlayer >= count ) isDone = true;
				}
				else
				{
					if( EventTrackingManager.Singleton.totalCivCarDestroyed >= count ) isDone = true;
				}

				break;

			case Type.Chaser:

				if( destroyedByPlayer )
				{
					if( EventTrackingManager.Singleton.totalChaserCarDestroyedByPlayer >= count ) isDone = true;
				}
				else
				{
					if( EventTrackingManager.Singleton.totalChaserCarDestroyed >= count ) isDone = true;
				}

				break;

			case Type.Escaper:

				if( destroyedByPlayer )
				{
					if( EventTrackingManager.Singleton.totalEscaperCarDestroyedByPlayer >= count ) isDone = true;
				}
				else
				{
					if( EventTrackingManager.Singleton.totalEscaperCarDestroyed >= count ) isDone = true;
				}

				break;

			case Type.Parked:

				if( destroyedByPlayer )
				{
					if( EventTrackingManager.Singleton.totalParkedCarDestroyedByPlayer >= count ) isDone = true;
				}
				else
				{
					if( EventTrackingManager.Singleton.totalParkedCarDestroyed >= count ) isDone = true;
				}

				break;

			case Type.ParkedCronies:

				if( destroyedByPlayer )
				{
					if( EventTrackingManager.Singleton.totalParkedCronyCarDestroyedByPlayer >= count ) isDone = true;
				}
				else
				{
					if( EventTrackingManager.Singleton.totalParkedCronyCarDestroyed >= count ) isDone = true;
				}

				break;

			case Type.Player:

				// A null destroyedObject fails before the comparison with the player's car object.
				bool PlayerDestroyed = e.destroyedObject != null && e.destroyedObject == GameManager.Player.car.gameObject;

				if( PlayerDestroyed )
				{
					isDone = true;
				}

				break;

			case Type.Target:

				// Each event naming a listed target adds one, so with three targets the check
				// finishes on the third matching event. An empty list never matches, so the check
				// never finishes.
				if( targets.Contains( e.destroyedObject ) )
				{
					destroyedTargetCount++;
					
					if( destroyedTargetCount >= targets.Count )
					{
						isDone = true;
					}
				}


				break;
		}		

		if( isDone )
		{
			parent.done(  jumpTo == -1 );

			Events.instance.Raise( new EventPlayerJumpEvent( jumpTo ) );
		}
	}
	
	/// <summary>
	/// Adds the current tracker total for the chosen category and source to count. For example,
	/// count 3 with 5 civilian cars already destroyed by the player gives 8, so three more are
	/// needed. Player and Target leave count unchanged. Each call adds the total again, so starting
	/// one instance twice raises the threshold twice.
	/// </summary>
	private void calcCount()
	{
		switch( type )
		{
			case Type.Civ:

				if( destroyedByPlayer )
				{
					count += EventTrackingManager.Singleton.totalCivCarDestroyedByPlayer;
				}
				else
				{
					count += EventTrackingManager.Singleton.totalCivCarDestroyed;
				}

				break;
				
			case Type.Chaser:
				
				if( destroyedByPlayer )
				{
					count += EventTrackingManager.Singleton.totalChaserCarDestroyedByPlayer;
				}
				else
				{
					count += EventTrackingManager.Singleton.totalChaserCarDestroyed;
				}
				
				break;
				
			case Type.Escaper:
				
				if( destroyedByPlayer )
				{
					count += EventTrackingManager.Singleton.totalEscaperCarDestroyedByPlayer;
				}
				else
				{
					count += EventTrackingManager.Singleton.totalEscaperCarDestroyed;
				}
				
				break;
				
			case Type.Parked:
				
				if( destroyedByPlayer )
				{
					count += EventTrackingManager.Singleton.totalParkedCarDestroyedByPlayer;
				}
				else
				{
					count += EventTrackingManager.Singleton.totalParkedCarDestroyed;
				}
				
				break;
				
			case Type.ParkedCronies:
				
				if( destroyedByPlayer )
				{
					count += EventTrackingManager.Singleton.totalParkedCronyCarDestroyedByPlayer;
				}
				else
				{
					count += EventTrackingManager.Singleton.totalParkedCronyCarDestroyed;
				}
				
				break;
		}
	}
}

[Serializable]
public class CheckTargetPointReachedEvent : CheckEvent
{
	/// <summary>
	/// Compared by reference against the target reported in each reached event.
	/// </summary>
	public TargetPoint target;
	
	public override void start()
	{
		Events.instance.AddListener<TargetPointReachedEvent>( OnTargetPointReached );
	}
	
	public override void end()
	{
		Events.instance.RemoveListener<TargetPointReachedEvent>( OnTargetPointReached );
	}

	private void OnTargetPointReached( TargetPointReachedEvent e )
	{
		if( isDone) return;

		if( e.target == target ) isDone = true;

		if( isDone )
		{
			parent.done(  jumpTo == -1 );
			
			Events.instance.Raise( new EventPlayerJumpEvent( jumpTo ) );
		}
	}
}
	
[Serializable]
public class CheckTimerTimeoutEvent : CheckEvent
{
	public override void start()
	{
		Events.instance.AddListener<TimerTimeoutEvent>( OnTimerTimeout );
	}
	
	public override void end()
	{
		Events.instance.RemoveListener<TimerTimeoutEvent>( OnTimerTimeout );
	}

	
	/// <summary>
	/// Any timer timeout completes this check; nothing in the event is examined.
	/// </summary>
	private void OnTimerTimeout( TimerTimeoutEvent e )
	{
		if( isDone) return;

		isDone = true;
		
		if( isDone )
		{
			parent.done(  jumpTo == -1 );
			
			Events.instance.Raise( new EventPlayerJumpEvent( jumpTo ) );
		}
	}
}

/// <summary>
/// Counts qualifying entries into trigger volumes. In SingleTrigger mode, only entries into
/// targetTrigger count, and that object is deactivated on completion. In MultipleTriggers mode, any
/// object in triggers counts, and each is deactivated on its first qualifying entry.
/// </summary>
[Serializable]
public class CheckOnTriggerEnterEvent : CheckEvent
{
	public Type type = Type.Target;
	
	public enum Type
	{
		Player = 0,
		Chaser = 1,
		Escaper = 2,
		Target = 3
	}

	public Option option = Option.SingleTrigger;
	
	public enum Option
	{
		MultipleTriggers = 0,
		SingleTrigger = 1
	}
	
	public GameObject targetTrigger;
	
	/// <summary>
	/// Entries still needed, decremented once per qualifying entry; the check finishes when it
	/// drops below 1, so 0 or less finishes on the first event that passes the sender test.
	/// </summary>
	public int triggerCount = 1;
	
	public List<GameObject> targets = new List<GameObject>();
	public List<GameObject> triggers = new List<GameObject>();
	
	public override void start()
	{
		Events.instance.AddListener<OnTriggerEnterEvent>( OnTriggerEnter );
	}
	
	public override void end()
	{
		Events.instance.RemoveListener<OnTriggerEnterEvent>( OnTriggerEnter );
	}	

	private void OnTriggerEnter( OnTriggerEnterEvent e )
	{
		switch( option )
		{
			case Option.SingleTrigger:
				checkSingleTrigger( e );
				break;
				
			case Option.MultipleTriggers:
				MultipleTrigger( e );
				break;
		}
	}

	private void MultipleTrigger( OnTriggerEnterEvent e )
	{
		if( isDone == true || triggers.Contains( e.sender ) == false ) return;

		Transform otherCar = null;
		
		// The car root is taken as the collider's grandparent transform, and AIChase and AIEscape
		// are looked up there rather than on the collider itself.
		if( e.other.transform.parent != null && e.other.transform.parent.parent != null )
		{
			otherCar = e.other.transform.parent.parent;
		}
		
		switch( type )
		{
			case Type.Chaser:
				
				if( otherCar != null && otherCar.GetComponent<AIChase>() != null )
				{
					triggerCount--;
					
					// Disabling the trigger stops it from counting a second time.
					e.sender.SetActive( false );
				}
				
				break;
				
			case Type.Escaper:
				
				if( otherCar != null && otherCar.GetComponent<AIEscape>() != null )
				{
					triggerCount--;
					
					e.sender.SetActive( false );
				}
				
				break;	
				
			case Type.Player:
				
				// Player entries are recognised by tag, not by component.
				if( e.other.gameObject.tag == "Player" )
				{
					Debug.Log("triggerCount: "+ triggerCount +" : "+ e.sender.name +" : "+ triggers.Contains( e.sender ) +" : "+ type +" : "+ e.other.gameObject.name +" : "+ e.other.gameObject.tag );

					triggerCount--;
					
					e.sender.SetActive( false );
				}
				
				break;
				
			case Type.Target:
				
				if( targets.Contains( e.other.gameObject ) )
				{
					triggerCount--;
					
					e.sender.SetActive( false );
				}
				
				break;		
		}

		// With three triggers and triggerCount 3, the check finishes after three distinct
		// triggers, since each is disabled after counting once.
		if( triggerCount < 1 ) isDone = true;
		
		if( isDone )
		{
			parent.done(  jumpTo == -1 );
			
			Events.instance.Raise( new EventPlayerJumpEvent( jumpTo ) );
		}
	}
	
	private void checkSingleTrigger( OnTriggerEnterEvent e )
	{
		// Events from any other object are ignored. The trigger stays active between counts, so
		// triggerCount 2 needs two qualifying entries into the same volume.
		if( isDone == true || targetTrigger != e.sender ) return;
		
		Transform otherCar = null;
		
		if( e.other.transform.parent != null && e.other.transform.parent.parent != null )
		{
			otherCar = e.other.transform.parent.parent;
		}
		
		switch( type )
		{
			case Type.Chaser:
				
				if( otherCar != null && otherCar.GetComponent<AIChase>() != null )
				{
					triggerCount--;
				}
				
				break;
				
			case Type.Escaper:
				
				if( otherCar != null && otherCar.GetComponent<AIEscape>() != null )
				{
					triggerCount--;
				}
				
				break;	
				
			case Type.Player:
				
				if( e.other.gameObject.tag == "Player" )
				{
					triggerCount--;
				}
				
				break;
				
			case Type.Target:
				
				if( targets.Contains( e.other.gameObject ) )
				{
					triggerCount--;
				}
				
				break;		
		}
		
		if( triggerCount < 1 ) isDone = true;
		
		if( isDone )
		{
			targetTrigger.SetActive( false );
			
			parent.done(  jumpTo == -1 );
			
			Events.instance.Raise( new EventPlayerJumpEvent( jumpTo ) );
		}
	}
}

[Serializable]
public class CheckUIDialogActionEvent : CheckEvent
{
	/// <summary>
	/// Only a dialog action equal to this value completes the check; other actions leave it
	/// listening.
	/// </summary>
	public UIDialogActionEvent.Action on;
	
	public override void start()
	{
		Events.instance.AddListener<UIDialogActionEvent>( OnUIDialogAction );
	}
	
	public override void end()
	{
		Debug.Log( on );

		Events.instance.RemoveListener<UIDialogActionEvent>( OnUIDialogAction );
	}
	
	private void OnUIDialogAction( UIDialogActionEvent e )
	{
		if( isDone) return;
		
		if( on == e.action ) isDone = true;

		if( isDone )
		{
			parent.done(  jumpTo == -1 );
			
			Events.instance.Raise( new EventPlayerJumpEvent( jumpTo ) );
		}
	}
}

[Serializable]
public class CheckUICountDownEndEvent : CheckEvent
{
	public override void start()
	{
		Events.instance.AddListener<UICountDownEndEvent>( OnUICountDownEnd );
	}
	
	public override void end()
	{
		Events.instance.RemoveListener<UICountDownEndEvent>( OnUICountDownEnd );
	}
	
	/// <summary>
	/// Any countdown end completes this check.
	/// </summary>
	private void OnUICountDownEnd( UICountDownEndEvent e )
	{
		if( isDone) return;
		
		isDone = true;
		
		if( isDone )
		{
			parent.done(  jumpTo == -1 );
			
			Events.instance.Raise( new EventPlayerJumpEvent( jumpTo ) );
		}
	}
}

[Serializable]
public class CheckFaderFadeOutCompletedEvent : CheckEvent
{
	public override void start()
	{
		Events.instance.AddListener<UIFaderFadeOutCompletedEvent>( OnUIFaderFadeOutCompleted );
	}
	
	public override void end()
	{
		Events.instance.RemoveListener<UIFaderFadeOutCompletedEvent>( OnUIFaderFadeOutCompleted );
	}
	
	/// <summary>
	/// Any fade-out completion completes this check.
	/// </summary>
	private void OnUIFaderFadeOutCompleted( UIFaderFadeOutCompletedEvent e )
	{
		if( isDone) return;
		
		isDone = true;
		
		if( isDone )
		{
			parent.done(  jumpTo == -1 );
			
			Events.instance.Raise( new EventPlayerJumpEvent( jumpTo ) );
		}
	}
}
