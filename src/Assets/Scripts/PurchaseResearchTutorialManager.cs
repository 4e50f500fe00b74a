/*
 * Guides the player through buying a first car and researching an upgrade, as a step machine run
 * from Update while this tutorial is current. Most steps apply one dialog each frame and advance
 * once TutorialDialogV2.Singleton becomes disabled. Other steps wait for UI objects to appear by
 * name, aim dialogs at buttons found at runtime, and change the dialog's depth, mask and collider
 * offsets. The order is not numeric: after 9 come 13, 12 and 14, then ResearchTopicCompleted moves
 * 14 to 15, and 17 leads to 23, 18 through 22, then 25. Finishing, or owning the first car
 * already, switches to the Multiplayer tutorial and reruns InitTutorial on the linked
 * MultiplayerTutorialManager.
 */
using UnityEngine;

public class PurchaseResearchTutorialManager : MonoBehaviour
{
    private Player.Tutorials tutorial = Player.Tutorials.PurchaseAndResearch;
    private bool started = false;
    public bool active = false;
    /// <summary>
    /// Added to the player's cash in step 1, which lasts one frame, so it is granted once per run
    /// of the flow.
    /// </summary>
    public int extraCash = 10000;

    public int stepIndex = 0;
    public MGMapContainer mgMapContainer;
    public TutorialDialogV2.Dialog[] dialogs;
    public MultiplayerTutorialManager multiplayerTutorial;
    /// <summary>
    /// The car the dealer jumps to in step 3; if it is already purchased at Start, the whole
    /// tutorial is skipped.
    /// </summary>
    string firstCarToBuy = "Cruiser";

    private bool FTUETopSpeedUpgradeEvent;
    /// <summary>
    /// Research points read the first time step 14 runs; step 17 sends them in its analytics event.
    /// </summary>
    private int FTUEUpgradeResearchCost;
    private UIDraggablePanel researchTreeContainer;

    /// <summary>
    /// One-shot flags, so each debug line is logged only on the first frame its step runs.
    /// </summary>
    bool tempDealer = true;
    bool tempIntro = true;
    bool tempBuy=true;
    bool tempSpeed=true;
    bool tempSpeedUpgrade=true;
    bool tempUpgradeResearchComplete = true;
    bool tempPurchase=true;


    void Start()
    {
        started = true;
        active = tutorial == GameManager.Player.CurrentTutorial;
        // Owning the first car already hands control straight to the multiplayer tutorial.
        if (active && CarDealerManager.Singleton.isCarPurchased(firstCarToBuy))
        {
            Debug.LogError("Car is bought already.");
            GameManager.Player.CurrentTutorial = Player.Tutorials.Multiplayer;
            multiplayerTutorial.InitTutorial();
            active = false;
        }
        Debug.Log("<color=green>Unity Event</color> FTUE-Need_New_Car");
    }


    private void OnEnable()
    {
        Events.instance.AddListener<ResearchTopicCompletedEvent>(OnResearchTopicCompleted);
    }

    private void OnDisable()
    {
        Events.instance.RemoveListener<ResearchTopicCompletedEvent>(OnResearchTopicCompleted);
    }

    private void OnResearchTopicCompleted(ResearchTopicCompletedEvent e)
    {
        // Only this research topic, completed while the flow waits at step 14, advances it; other
        // topics and steps are ignored.
        if (stepIndex == 14 && e.topic.ID == "11692_Tier_1_Max_Speed_001")
        {
            stepIndex = 15;
            dialogs[11].hide();
        }
    }

    void Update()
    {
        if (!TutorialDialogV2.Singleton || !active || !started) return;
        CheckSteps();
    }
    /// <summary>
    /// Scans objects tagged TutorialStep for the first whose name matches exactly and has a
    /// TutorialUiStep. Returns null when none matches.
    /// </summary>
    private TutorialUiStep FindTargetButton(string goName)
    {
        GameObject[] gos = GameObject.FindGameObjectsWithTag("TutorialStep");
        foreach (GameObject go in gos)
        {
            if (go.name == goName)
            {
                if (go.GetComponent<TutorialUiStep>())
                {
                    return go.GetComponent<TutorialUiStep>();
                }
            }
        }
        return null;
    }

    private void CheckSteps()
    {
        switch (stepIndex)
		{
            case 0:
                // Map scrolling stays off from here until step 25.
                mgMapContainer.disableScrolling = true;
                dialogs[0].applay();
                if (!TutorialDialogV2.Singleton.enabled)
                {
                    RGAnalytics.SendEvent("FTUE", "Next10", string.Empty, "New_Car", string.Empty,
                    string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty,
                    string.Empty, string.Empty, string.Empty);
                    stepIndex++;
                }
                break;
			case 1:
                GameManager.Player.cash += extraCash;
                // Also colors the first widget of the dealer button, which dialogs[1] targets,
                // white.
                dialogs[1].targetButton.button.GetComponent<TutorialClickButtonUiStep>().uiWidgets[0].widget.color = Color.white;
                stepIndex++;
                break;
            case 2: 
                dialogs[1].applay();
                if (!TutorialDialogV2.Singleton.enabled)
                {
                    RGAnalytics.SendEvent("FTUE", "Dealer", string.Empty, string.Empty, string.Empty,
                    string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty,
                    string.Empty, string.Empty, string.Empty);
                    stepIndex ++;
                }
                break;
			case 3: 
                // A one-frame step: selects the first car at the dealer and turns swipe selection
                // off.
                CarDealerManager.Singleton.next(firstCarToBuy);
                SwipeSelector.active = false;
				stepIndex ++;
                if (tempDealer)
                {
                    Debug.Log("<color=green>Unity Event</color> FTUE-Dealer");
                    tempDealer = false;
                }

                break;
			case 4: 
                dialogs[2].applay();
				if (!TutorialDialogV2.Singleton.enabled)
				{
					RGAnalytics.SendEvent("FTUE", "Next11", string.Empty, "Welcome_Dealership", string.Empty,
						string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty,
						string.Empty, string.Empty, string.Empty);

                    stepIndex ++;
				}
				if (tempIntro)
				{
				    tempIntro = false;
				}

                break;
            case 5: 
                // Repeats every frame of step 5 until the dialog closes: sells the Tutorial car,
                // clears its for-sale flag if a holder still exists, and drops it from the dealer
                // buffer.
                GameManager.Player.carCollectionInstance.saleCar("Tutorial");
				PlayerCarHolder ch = GameManager.Player.carCollectionInstance.getCarHolderByCarName("Tutorial");
				if(ch!=null)
                {
                    ch.isForSale = false;
                }

                CarDealerManager.Singleton.removeCarFromBuffer("Tutorial");
                dialogs[3].applay();
                if (!TutorialDialogV2.Singleton.enabled)
				{
				    // The price and the balance sent are in the currency of the player's current
				    // car, with code 1 for cash and 2 for gold; any other currency sends no event.
				    switch (GameManager.Player.car.price.currency)
				    {
                        case Currency.Cash:
                            RGAnalytics.SendEvent("FTUE", "Buy_Car", string.Empty, string.Empty, string.Empty,
                                string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, "Sink",
                                "1", GameManager.Player.car.price.cash.ToString(), GameManager.Player.cash.ToString());
                            break;
                        case Currency.Gold:
                            RGAnalytics.SendEvent("FTUE", "Buy_Car", string.Empty, string.Empty, string.Empty,
                                string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, "Sink",
                                "2", GameManager.Player.car.price.gold.ToString(), GameManager.Player.gold.ToString());
                            break;
				    }
				    
					stepIndex ++;
				}
                if (tempBuy)
                {
                    Debug.Log("<color=green>Unity Event</color> FTUE-Buy_Car");
                    tempBuy = false;
                }
                break;
			case 6: 
                dialogs[4].applay();
				if (!TutorialDialogV2.Singleton.enabled)
				{
                    Debug.Log("if 6");
					RGAnalytics.SendEvent("FTUE", "Next12", string.Empty, "Congrats_on_new_car", string.Empty,
						string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty,
						string.Empty, string.Empty, string.Empty);

					stepIndex ++;
				}
                break;
            case 7: 
                Debug.Log("Enter 7");
                dialogs[5].applay();
				if (!TutorialDialogV2.Singleton.enabled)
				{
                    Debug.Log("7 if1 ");
					RGAnalytics.SendEvent("FTUE", "Press_Upgrade_Button", string.Empty, "Congrats_on_new_car", string.Empty,
						string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty,
						string.Empty, string.Empty, string.Empty);

					stepIndex ++;
                    Debug.Log("7if2");
				}
                break;
            case 8: 
                dialogs[6].applay();
                if (!TutorialDialogV2.Singleton.enabled)
                {
                    stepIndex ++;
                    RGAnalytics.SendEvent("FTUE", "Next13", string.Empty, "Research_Upgrade", string.Empty,
                        string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty,
                        string.Empty, string.Empty, string.Empty);
                }
                break;
            case 9: 
                dialogs[7].applay();
                if (!TutorialDialogV2.Singleton.enabled)
                {
                    RGAnalytics.SendEvent("FTUE", "Top_Speed", string.Empty, string.Empty,
                        string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty,
                        string.Empty, string.Empty, string.Empty, string.Empty);
                    // Jumps to step 13; the research part then runs 13, 12, 14.
                    stepIndex = 13;
                }
                break;
			case 10: 
                dialogs[8].applay();
				if (!TutorialDialogV2.Singleton.enabled)
				{
					stepIndex = 24;
					TutorialDialogV2.Singleton.SetDepthOffsett(- 10000);
				}
                break;
            case 11: // wait for the tree to appear
                // Waits frame after frame until the research tree anchor exists, then turns off
                // dragging of the tree view.
                GameObject researchTreeAnchor = GameObject.Find("Anchor_Research_Tree_Dialog(research_upgrades_tree)");
                if (researchTreeAnchor)
                {
                    stepIndex = 12;
                    Events.instance.Raise(new UIResearchTreeViewSetDragActiveEvent(false));
                }
                break;
			case 12: // wait for the tree item to appear, add it to dialog targetButton
                // Unlike step 11, this step does not wait: if the first lookup finds no tree item,
                // it logs an error and sets stepIndex to -1, which matches no case and stops the
                // flow.
                TutorialUiStep tuis =FindTargetButton("Tree_Item(Clone)"); 
                if (tuis)
                {
                    // Aims dialogs[11] at the found item and raises the dialog and mask depths so
                    // that it is shown above the tree.
                    dialogs[11].targetButton.button = tuis.GetComponent<TutorialUiStep>();
                    TutorialDialogV2.Singleton.SetDepthOffsett(2000);
                    TutorialDialogV2.Singleton.SetMaskDepth(3000);
                    stepIndex = 14;
                }
                else
                {
                    Debug.LogError("Failed to find research topic");
                    stepIndex = -1;
                }
                break;
            case 13: 
                dialogs[10].applay();
				if (!TutorialDialogV2.Singleton.enabled)
				{
					// Closing dialogs[10] goes back to step 12 to locate the tree item.
					stepIndex = 12;
					RGAnalytics.SendEvent("FTUE", "Next14", string.Empty, "Hold_Button_Research", string.Empty,
                        string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty,
                        string.Empty, string.Empty, string.Empty);

				}
                break;
            case 14:
                dialogs[11].applay();

                UpgradeItem.UI ui = new UpgradeItem.UI();

                // The analytics event and the snapshot of research points happen once, while
                // dialogs[11] is applied every frame until OnResearchTopicCompleted hides it.
                if (!FTUETopSpeedUpgradeEvent)
                {
                    Debug.Log("<color=green>Unity Event</color> Upgrade_Cost");
                    RGAnalytics.SendEvent("FTUE", "Top_Speed_Upgrade", string.Empty, string.Empty,
                        string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty,
                        string.Empty, string.Empty, string.Empty);
                    FTUEUpgradeResearchCost = ResearchManager.Singleton.points;
                    FTUETopSpeedUpgradeEvent = true;
                }

                break;
            case 15: // Upgrade research complete
                // Waits for the research-complete popup to exist before lowering the depth offset.
                if (GameObject.Find("Anchor_Dialog_Upgrade_Research_Complete(upgrade_research_complete)"))
                {
                    TutorialDialogV2.Singleton.SetDepthOffsett(- 6000);
                    if (tempUpgradeResearchComplete)
                    {
                        Debug.Log("<color=green>Unity Event</color> FTUE-Upgrade_Reasearch_Completed");
                        tempUpgradeResearchComplete = false;
                    }
                    stepIndex = 16;
                }
                break;
            case 16: // Set OK button as target for next dialog
                // The same single-try lookup as step 12, here for the popup's button_go; if it
                // fails, the flow stops at -1.
                TutorialUiStep tuis2 =FindTargetButton("button_go"); 
                if (tuis2)
                {
                    dialogs[12].targetButton.button = tuis2;
                    stepIndex = 17;
                    TutorialDialogV2.Singleton.SetMaskDepth(6000);
					TutorialDialogV2.Singleton.SetCollidersOffset(-100);
                }
                else
                {
                    Debug.LogError("Failed to find ok button of upgrade completed popup");
                    stepIndex = -1;
                }
                break;
            case 17:
                dialogs[12].applay();
				if (!TutorialDialogV2.Singleton.enabled)
				{
				    // Moves to step 23, which restores depth, collider offset and tree dragging
				    // before the dialogs from step 18 on.
				    stepIndex = 23;
                    RGAnalytics.SendEvent("FTUE", "Upgrade_Research_Completed", string.Empty, string.Empty, string.Empty,
                        string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, "Sink",
                        "3", FTUEUpgradeResearchCost.ToString(), GameManager.Player.researchPoints.ToString());
					TutorialDialogV2.Singleton.SetCollidersOffset(-400);
				}
				break;
            case 18: 
				dialogs[13].applay();
				if (!TutorialDialogV2.Singleton.enabled)
				{
					stepIndex ++;
					TutorialDialogV2.Singleton.SetDepthOffsett(-10000);
				}
				break;
            case 19:
                dialogs[14].applay();
				if (!TutorialDialogV2.Singleton.enabled)
				{
                    RGAnalytics.SendEvent("FTUE", "Purchase_Completed", string.Empty, string.Empty, string.Empty,
                        string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, "Sink",
                        "1", "4500", GameManager.Player.cash.ToString());
					stepIndex ++;
					TutorialDialogV2.Singleton.SetDepthOffsett(-6000);
				}
                break;

			case 20:
				dialogs[15].applay();
				if (!TutorialDialogV2.Singleton.enabled)
				{
					stepIndex ++;
				}
			break;
			case 21:
				dialogs[16].applay();
				if (!TutorialDialogV2.Singleton.enabled)
				{
					stepIndex ++;

				}
				break;
			case 22:
				dialogs[17].applay();
				if (!TutorialDialogV2.Singleton.enabled)
				{
					// Skips 23 and 24, which are entered only from steps 17 and 10.
					stepIndex = 25;
				}
				break;

			case 25:
                // Runs once: hands over to the Multiplayer tutorial, turns map scrolling back on,
                // resets the dialog depth and queues the create profile dialog. It then moves to
                // step 26, which only logs every frame.
                GameManager.Player.CurrentTutorial = Player.Tutorials.Multiplayer;
                multiplayerTutorial.InitTutorial();
                mgMapContainer.disableScrolling = false;
                stepIndex ++;
                // just to check the connection
                if (BadConnectionWarning.Singleton != null && BadConnectionWarning.Singleton.Active)
                    Debug.Log ("No Network Connection!!");
                TutorialDialogV2.Singleton.ResetDepth();

                DialogStackManager.Singleton.AddDialogToStack(new UIShowDialogEvent(
                    "create_profile",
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
                    true
                ),true);

                break;
			case 26:
				Debug.Log("<color=green>Unity Event</color> Create_Profile");

				break;
			case 23:
				// A one-frame transition that undoes the research tree settings and goes back to
				// step 18.
				TutorialDialogV2.Singleton.ResetDepth();
				Events.instance.Raise(new UIResearchTreeViewSetDragActiveEvent(true));
				TutorialDialogV2.Singleton.SetCollidersOffset(360);
				stepIndex = 18;
                
			break;
			case 24:
				dialogs[9].applay();
				if (!TutorialDialogV2.Singleton.enabled)
				{
					// Leads into step 11, which waits for the research tree to appear.
					stepIndex = 11;
					TutorialDialogV2.Singleton.SetCollidersOffset(-98);

				}
				if (tempPurchase)
				{
				    Debug.Log("<color=green>Unity Event</color> Purchase_Completed");
				    tempPurchase = false;
				}
				break;
			case 27:
				break;

        }
    }
}
