/*
 * Queues dialog show events and raises them one at a time. Each frame, while no queued dialog is
 * showing, Check requires the garage scene, a non-empty queue, no pending delay and no visible
 * dialog in DialogManager. ShowDialog then removes the front event, raises it and marks it as
 * showing. Any action from the dialog with the shown ID clears that mark and starts a coroutine
 * that holds the next dialog back for delayBeforeShowingNextDialog seconds. After a level load it
 * may push a profile-creation prompt to the front.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DialogStackManager : MonoBehaviour 
{
    public static DialogStackManager Singleton { get; private set; }

    /// <summary>
    /// Index 0 is shown next.
    /// </summary>
    public List<UIShowDialogEvent> stackList = new List<UIShowDialogEvent>();
    
    public float delayBeforeShowingNextDialog = 0.7f;

    private bool _isReadyToShow = false;
    /// <summary>
    /// True from raising a queued dialog until that dialog reports an action.
    /// </summary>
    public bool isShowing = false;

    private bool _delayPassed = false;
    private bool _waitingForDelay = false;

    private UIShowDialogEvent shownDialog;

    void Awake()
    {
        Singleton = this;
    }

    void OnEnable()
    {
        Events.instance.AddListener<UIDialogActionEvent>(OnDialogEvent);
    }

    void OnDisable()
    {
        Events.instance.RemoveListener<UIDialogActionEvent>(OnDialogEvent);
    }

    void OnDialogEvent(UIDialogActionEvent e)
    {
        // Only actions from a dialog with the shown dialog's ID count, and any action type
        // qualifies, not just confirm.
        if (shownDialog != null && e.sender.ID == shownDialog.ID)
        {
            isShowing = false;

            _waitingForDelay = true;
            StartCoroutine(ie_waitForDelay());
        }
    }

    void OnLevelWasLoaded(int level)
    {
        if (Application.loadedLevelName == "garage_Zenroza_Test")
		{
			if (GameManager.Player.profileIsCreated == false)
			{
				// The prompt is queued only for a player without a profile who has a non-empty
				// Facebook ID and is not in one of the three excluded tutorial states.
				if (PlayerLocalData.FacebookID != null && PlayerLocalData.FacebookID != string.Empty)
				{
                    if (GameManager.Player.CurrentTutorial != Player.Tutorials.Disabled &&
                        GameManager.Player.CurrentTutorial != Player.Tutorials.PrisonEscape &&
                        GameManager.Player.CurrentTutorial != Player.Tutorials.PurchaseAndResearch)
                    {
                        Singleton.AddDialogToStack(new UIShowDialogEvent("create_profile",
                                                                         "Create a player profile",
                                                                         string.Empty,
                                                                         "character_girl_2",
                                                                         string.Empty,
                                                                         true,
                                                                         "CREATE PROFILE",
                                                                         false,
                                                                         "Cancel",
                                                                         string.Empty,
                                                                         0,
                                                                         true), true);
                    }
				}
			}
        }
    }

    void Update()
    {
        if (!isShowing)
        {
            Check();
            if (_isReadyToShow)
            {
                ShowDialog();
            }
        }
    }

    void Check()
    {
        // Reset on every call so readiness reflects only the current conditions.
        _isReadyToShow = false;

        if (Application.loadedLevelName == "garage_Zenroza_Test" && stackList.Count > 0 && !_waitingForDelay && !DialogManager.Singleton.HasActiveDialogs())
        {
            _isReadyToShow = true;
        }
    }

    public void AddDialogToStack(UIShowDialogEvent dialog, bool addToFront)
    {
        if (addToFront)
        {
            stackList.Insert(0, dialog);
        }
        else
        {
            stackList.Add(dialog);
        }
    }

    public void ShowDialog()
    {
        if (stackList.Count > 0)
        {
            shownDialog = stackList[0];

            // The event is removed before it is raised, so a handler that queues another dialog
            // does not find this one still at the front.
            stackList.Remove(shownDialog);

            Events.instance.Raise(shownDialog);
            isShowing = true;
        }
    }

    IEnumerator ie_waitForDelay()
    {
        // Until this wait ends, Check keeps _isReadyToShow false even when the queue has entries.
        yield return new WaitForSeconds(delayBeforeShowingNextDialog);
        _waitingForDelay = false;
    }
}
