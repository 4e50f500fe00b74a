/*
 * Shows a pre-mission panel. Awake can pause the game, finds the child Panel and fills the labels
 * from the current level data, the star manager and the MissionInfo entry matching the loaded
 * scene. Clicking the race button raises confirm, unpauses and starts a fade. Update then lowers
 * the panel alpha each frame and deactivates the object at zero, and OnEnable restores full alpha
 * for the next showing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public class MissionPreviewUI : MonoBehaviour
{
    public bool usePause = true;
    public bool hasStars = true;
    public int payout = 1000;

    public UI ui;
    public List<MissionInfo> missions;
	
	private string sceneName;

	private bool isActive;
	private UIPanel panel;
	
	/// <summary>
	/// Raised with the clicked button before the pause is lifted.
	/// </summary>
	public event Action<GameObject> confirm; 
    
	private void Start()
	{
		UIEventListener.Get(ui.raceButton).onClick += Click;
	}
	
    private void Awake() 
    {
        if(usePause)GameManager.Pause.setState(true, 1f); 
		panel = transform.FindChild("Panel").GetComponent<UIPanel>(); 
		UpdateUI();
    }

	private void OnEnable()
	{
		isActive = true;
        if (panel)
        {
            panel.alpha = 1;
        }
	}

	private void Update()
	{
		// Fades only after Click has cleared isActive, lowering alpha by
		// GameManager.Pause.realDeltaTime each frame.
		if (!isActive && panel != null)
		{
			panel.alpha -= GameManager.Pause.realDeltaTime;

			if (panel.alpha <= 0)
			{
				NGUITools.SetActive(gameObject, false);
			}
		}
	}

	private void Click(GameObject go)
	{
		if (confirm != null)
		{
			confirm(go);
		}
		
        if(usePause)	GameManager.Pause.setState(false, 1f);
		isActive = false;
	}

    public void UpdateUI()
	{
		sceneName = Application.loadedLevelName;

		int stars = StarManager.Singleton.getMissionStars(LevelManager.CurrentLevelData.ID);
		// Five star sprites: with 3 stars the first three show and the other two hide.
		for (int i=0; i<5; i++)
		{
			NGUITools.SetActive(ui.stars[i].gameObject, (i<stars));
		}

        // The completed marker shows only at five or more stars.
        if (stars < 5)
        {
            NGUITools.SetActive(ui.starsCompleted.gameObject, false);
        }
        else
        {
            NGUITools.SetActive(ui.starsCompleted.gameObject, true);
        }

        float time = LevelManager.CurrentLevelData.missionTime;
        ui.personalTime.text = Calculator.ToTime(time);

		// Entries match the scene by exact name; with no match these labels keep their current
		// text.
		var mi = missions.FirstOrDefault(x => x.sceneName == sceneName);
		
		if (mi != null)
		{
			ui.missionName.text		= mi.name;
			ui.description.text		= mi.description;
			ui.timeToBeat.text		= mi.timeToBeat;

			// An empty spriteName keeps the scene name as the preview prefix.
			sceneName				= (mi.spriteName == string.Empty) ? sceneName : mi.spriteName;
		}
		
		int additional = 0;
        if (LevelManager.CurrentLevelData.hasStars)
            ui.prize.text = string.Format("[$] {0}", (payout + additional));
        else
            ui.prize.text = string.Format("[$] {0}", payout);
        


        // For example, the prefix "harbor" gives the sprite "harbor_default".
        ui.preview.spriteName = sceneName + "_default";


        int currentCashPoolInPercent = LevelManager.CurrentLevelData.currentCashPoolInPercent;
        if (ui.cashPoolLavel)
        {
            // The reward label stays hidden at 0% or below; a value of 25 shows "+25% REWARD".
            ui.cashPoolLavel.alpha = currentCashPoolInPercent > 0 ? 1 : 0;
        }
        if (ui.cashPoolLavel)
        {
            ui.cashPoolLavel.text = string.Format("+{0}% REWARD", currentCashPoolInPercent);
        }
    }

    [Serializable]
    public class UI
    {
        public UILabel missionName;
        public UILabel description;
        public UILabel personalTime;
        public UILabel timeToBeat;
        public UILabel prize;
        public UISprite preview;
        public List<UISprite> stars;
        public GameObject raceButton;

        public UILabel cashPoolLavel;


        public UILabel starsCompleted;
    }

    [Serializable]
    public class MissionInfo
    {
        /// <summary>
        /// Compared with Application.loadedLevelName to pick this entry.
        /// </summary>
        public string sceneName;
        public string spriteName;
        public string name;
        public string description;
        public string timeToBeat;
        public string prize;
    }
}
