/*
 * Replays the current scene for a fuel cost. A click raises a "fuel" dialog, and confirming it
 * spends fuel for this object. A FuelUsedEvent for this object with a positive amount starts a
 * sequence in Update: wait half a second, hide the dialog, wait until it reports hidden, then
 * reload the scene. RestartLevelEvent reloads directly. With disableAfterMissionEnd, the button
 * goes inactive once a mission or boss result screen appears, and OnLevelWasLoaded resets all
 * state.
 */
using UnityEngine;
using System.Collections;

public class UIReplayButton : MonoBehaviour {
    public UIPause uiPause;
    public bool disableAfterMissionEnd;
    private Dialog currentDialog;
    private bool showingAd;
    public ShowAdAction adAction { 
    	get { return null;} 
    }
    /// <summary>
    /// _start marks fuel as paid and the pre-hide delay as running. _start_ad marks that the dialog
    /// hide was requested, _used blocks a second fuel spend, _not_enough_fuel stops Update after a
    /// failed spend, and _active gates the handlers.
    /// </summary>
    private bool _start;
    private bool _not_enough_fuel;
    private bool _used;
    private float _time_spent;
    private float delay = 0.5f;
    private bool _start_ad;
    private bool _active = true;
    /// <summary>
    /// Resets the flags for the newly loaded scene. This also clears _used, so a replay can be
    /// bought again.
    /// </summary>
    void OnLevelWasLoaded(int level) {
        _start = false;
        _not_enough_fuel = false;
        _used = false;
        delay = 0.5f;
        _time_spent = 0;
        _start_ad = false;
        _active = true;
		PauseButton.dontEnable = false;
    }
    void OnEnable() {
		Events.instance.AddListener<FuelUsedEvent>(OnFuelUsed);	
		Events.instance.AddListener<UIDialogActionEvent>(OnUIDialogAction);	
		Events.instance.AddListener<MissionResultUIShownEvent>(OnMissionResultUIShown);	
		Events.instance.AddListener<BossResultUIShownEvent>(OnBossResultUIShown);	
		Events.instance.AddListener<RestartLevelEvent>(OnRestartLevelEvent);	
		// Re-enabling reactivates the button even after a result screen set _active to false.
		_active = true;
	}
	
	void OnDisable() {
		Events.instance.RemoveListener<FuelUsedEvent>(OnFuelUsed);					
		Events.instance.RemoveListener<UIDialogActionEvent>(OnUIDialogAction);					
		Events.instance.RemoveListener<MissionResultUIShownEvent>(OnMissionResultUIShown);					
		Events.instance.RemoveListener<BossResultUIShownEvent>(OnBossResultUIShown);					
		Events.instance.RemoveListener<RestartLevelEvent>(OnRestartLevelEvent);					
	} 
	
	void OnMissionResultUIShown(MissionResultUIShownEvent e) {
	    if (disableAfterMissionEnd) {
	        _active = false;
	    }
	}
	
	void OnBossResultUIShown(BossResultUIShownEvent e) {
	    if (disableAfterMissionEnd) {
	        _active = false;
	    }
	}
	
    void OnRestartLevelEvent(RestartLevelEvent e) {
	    load();
	}

	void OnFuelUsed(FuelUsedEvent e) {
        if (!_active) return;
		// Only fuel spent for this button's own gameObject counts. An amount of zero or less marks
		// the attempt as failed, and Update stops until a later spend succeeds or a level loads.
		if (e.usedByObject == gameObject) {
			if (e.usedAmount > 0) {
                _start = true;
                _used = true;
                _not_enough_fuel = false;
			}
			else {
			    _not_enough_fuel = true;
			}
		}
	}
	
	void HideDialog() {
        if (!_active) return;
        if (currentDialog != null) {
            currentDialog.hide();
        }
        if (uiPause) {
            uiPause.enableButtons(false);
        }
	}
	
	void OnUIDialogAction(UIDialogActionEvent e) {
        if (!_active) return;
	    // Only the "fuel" dialog is handled, and only before a replay has been paid, so a second
	    // confirm cannot spend fuel twice.
	    if (e.sender.ID == "fuel" && !_used) {
			switch(e.action) {
				case UIDialogActionEvent.Action.Confirm : {
					currentDialog = e.sender;
					FuelManager.Singleton.useFuel(gameObject);
					break;
				}
				case UIDialogActionEvent.Action.Cancel : {
					break;
				}
			}
        }
	}
	
	IEnumerator waitForFeedback () {
		if (adAction) {
			while(!adAction.isDone) {
		        yield return null;
			}
		}
		else {
	        yield return new WaitForEndOfFrame();
		}
		load();
        if (uiPause) {
            uiPause.gameObject.SetActive(false);
        }
	}
	
	void Update() {
        if (!_active) return;
        if (_not_enough_fuel) {
            return;
        }
        // The delay counts unscaled time, so it still runs while Time.timeScale is zero, such as
        // under a pause menu.
        if (_start && _time_spent < delay) {
            _time_spent += Time.unscaledDeltaTime;
            return;
        }
	    if (_start) {
            HideDialog();
            _start = false;
            _start_ad = true;
	        return;
	    }
        if (_start_ad) {
            // With a stored dialog, the sequence waits until the dialog reports hidden; without
            // one, it goes straight on.
            if (currentDialog != null) {
                if (currentDialog.IsHidden())
                {
                    showingAd = true;
                    _start_ad = false;
					if (adAction) {
						adAction.forceToFinish();
	                }
            	}
            }
            else {
                showingAd = true;
                _start_ad = false;
				if (adAction) {
					adAction.forceToFinish();
                }
            }
		}
        // When adAction is null, done is true, so load runs in the same frame that showingAd is
        // set.
        bool done = adAction == null || adAction.isDone;
		if (showingAd) {
			if (done) {
                showingAd = false;
                load ();
                if (uiPause) {
                    uiPause.gameObject.SetActive(false);
                }
			}
	    }
	}
	
	void	OnClick() {
        if (!_active) return;
        // The dialog ID "fuel" ties the confirm handled in OnUIDialogAction back to this button.
        // The message quotes FuelManager's current cost per level.
        UIShowDialogEvent e = new UIShowDialogEvent(
            "fuel", 
            "Fuel",
            "Replay costs " + FuelManager.Singleton.costPerLevel + " fuel",
            string.Empty,
            "[Character Name]",
            true,
            "Go!",
            true,
            "Cancel", // cancel_lbl
            string.Empty,
            1f,
            false
        );
        Events.instance.Raise(e);
	}
	
	void load () {
        // load does nothing while the button is inactive. So with disableAfterMissionEnd, a
        // RestartLevelEvent after a result screen does not reload.
        if (!_active) return;
        string levelName = Application.loadedLevelName;
        // The current scene becomes the fader's target, and previewSceneData records the scene and
        // car pose. Without a fader, the scene loads directly.
        SceneFadeInOut fadeInOut = (SceneFadeInOut) FindObjectOfType(typeof(SceneFadeInOut));
        if (fadeInOut){
            fadeInOut.toScene = levelName;
            fadeInOut.showUIBySceneEnding = false;
            fadeInOut.setState(SceneFadeInOut.State.SceneEnding);
            fadeInOut.alpha = 1;

            GameManager.previewSceneData.SceneName = Application.loadedLevelName;
            if (GameManager.Player.car != null && GameManager.Player.car.vehicleController != null) {
                GameManager.previewSceneData.playerPosition = GameManager.Player.car.vehicleController.transform.position;
                GameManager.previewSceneData.playerRotation = GameManager.Player.car.vehicleController.transform.rotation;
            }
        }
        else {
			GameManager.LoadLevel(levelName);									
        }
	}
}
