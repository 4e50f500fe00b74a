/*
 * Plays either the end-of-game sequence or plain credits, then loads goToScene. When
 * gameCompletedState is 0, Update walks a state machine: hold congratulations after its fade-in,
 * fade it out, scroll the credits, then fade in and hold the thank-you, fade it out, set the state
 * to 1 and load the scene. In any other state, the credits show at once and the scene loads when
 * scrolling ends.
 */
using UnityEngine;

public class CreditsManager : MonoBehaviour 
{
	public FadeInOutUI congratulations;
	public CreditsUI credit;
	public FadeInOutUI thankYou;
	
	public float congratulationsShowTime = 5;
	public float thankYouShowTime = 5;
	
	int state = 0;
	public string goToScene = "garage";
	
	// Use this for initialization
	void Start () 
	{
		int gameCompletedState = EventTrackingManager.Singleton.gameCompletedState;
		
		if(gameCompletedState == 0) // Game has been completed.
		{
			credit.gameObject.SetActive(false);
			congratulations.fadeIn();
			thankYou.alpha = 0;
		}
		else
		{
			credit.gameObject.SetActive(true);
			congratulations.alpha = 0;
			thankYou.alpha = 0;
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		int gameCompletedState = EventTrackingManager.Singleton.gameCompletedState;
		
		if(gameCompletedState == 0) // Game has been completed.
		{
			switch(state)
			{
			case 0:
				// The hold timer counts down only after the fade-in is done, and the state
				// advances once it drops below zero. State 5 matches no case, so the scene load
				// runs only once.
				if(congratulationsShowTime > 0 && congratulations.isDone)
				{
					congratulationsShowTime -= Time.deltaTime;
				}
				
				if(congratulationsShowTime < 0)
				{
					state++;
					congratulations.fadeOut();
				}
				break;
			case 1:
				if(congratulations.isDone)
				{
					credit.gameObject.SetActive(true);
					state++;
				}
				break;
			case 2:
				if(credit.isDoneScrolling)
				{
					state++;
					thankYou.fadeIn();
				}
				break;
			case 3:
				if(thankYou.isDone && thankYouShowTime > 0)
				{
					thankYouShowTime -= Time.deltaTime;
				}
				
				if(thankYouShowTime < 0)
				{
					state++;
					thankYou.fadeOut();
				}
				break;
			case 4:
				if(thankYou.isDone)
				{
					state++;
					
					EventTrackingManager.Singleton.gameCompletedState = 1;
					GameManager.LoadLevel(goToScene);
				}
				break;
			}
		}
		else
		{
			if(credit.isDoneScrolling)
			{
				GameManager.LoadLevel(goToScene);
			}
		}
		
	}
}
