/*
 * Fills a fixed three-slot challenge dialog from SendDailyChallengeDataEvent. Reset hides every
 * slot, shows the out-of-challenges object and sets wasReset, which tells the next enable that the
 * manager must be asked to resend all challenge data. Events fill the slots in arrival order, and
 * events beyond the third are ignored.
 */
using UnityEngine;

public class DailyChallengesDialogUI : MonoBehaviour {

    public GameObject outOfChallenges;
    public DailyChallengeUIItem[] challengeUiItems;

    private int _refreshed_challenges;
    private bool eventAdded;
    private bool wasReset;

    void Awake() {
        Reset();
        // Marks the listener as added so the OnEnable that follows Awake does not subscribe a
        // second time.
        eventAdded = true;
        if(challengeUiItems.Length == 3) {
            Events.instance.AddListener<SendDailyChallengeDataEvent>(OnSendDailyChallengeData);
            if(wasReset) {
                DailyChallengeManager.SendDataToChallenges();
            }
        }
        else {
            Debug.LogError("DailyChallengeUIItem's are not set for Daily Challenges dialog");
            return;
        }
    }
 
    void OnLevelWasLoaded(int level) {
        // After level 1 loads, the slots are cleared and refilled from the manager's current
        // challenges.
        if(level == 1) {
            Reset();
            DailyChallengeManager.SendDataToChallenges();
            wasReset = false;
        }
    }

    void OnEnable() {
        if(eventAdded) return;
        Events.instance.AddListener<SendDailyChallengeDataEvent>(OnSendDailyChallengeData);
        if(wasReset) {
            DailyChallengeManager.SendDataToChallenges();
            wasReset = false;
        }
    }
    
    void OnDisable() {
        // The next OnEnable will subscribe again and, if the slots were cleared, request the data.
        eventAdded = false;
        Events.instance.RemoveListener<SendDailyChallengeDataEvent>(OnSendDailyChallengeData);
    }

    private void Reset() {
        _refreshed_challenges = 0;
        for(int i=0;i<3;i++) {
            challengeUiItems[i].gameObject.SetActive(false);
        }
        if(outOfChallenges != null) outOfChallenges.SetActive(true);
        wasReset = true;
    }

    void OnSendDailyChallengeData(SendDailyChallengeDataEvent e) {

        // Events are ignored in every scene except one specific level name.
        if(Application.loadedLevelName != "garage_Zenroza_Test") return;
        
        // If no reset has happened since the last resend, the slots are cleared first so filling
        // restarts at slot 0.
        if(!wasReset) Reset();

        if(outOfChallenges != null) outOfChallenges.SetActive(false);

        // _refreshed_challenges is the next free slot; once it reaches 3, further challenges are
        // dropped.
        if(_refreshed_challenges < 3) {
            DailyChallengeUIItem item = challengeUiItems[_refreshed_challenges];
            item.gameObject.SetActive(true);
            Price reward = (Price)e.data["reward"];
            string description = (string)e.data["description"];
            string challengeName = (string)e.data["name"];
            item.set(challengeName, description, reward.gold);
            if(e.isNew) {
                PlayAddedNewChallengeFeedback(item);
            }
            _refreshed_challenges++;
        }
    }

    private void PlayAddedNewChallengeFeedback(DailyChallengeUIItem item) {
        item.PlayAnimation();
    }
}
