/*
 * Builds the post-match list of daily challenges and animates it. Each SendDailyChallengeDataEvent
 * adds one row, cloned from a template, to the grid. Once the row count matches
 * DailyChallengeManager.currentChallenges, the next button on BossResultUI is hidden and a
 * coroutine scrolls the container one row at a time. During the scroll it adds the gold of
 * completed challenges to a running total, then flags the grid as shown.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DailyChallengeUI : MonoBehaviour
{
    public UIGrid       grid;
    public GameObject   container;
    public GameObject   clone;
    public bool         gridAnimationFinished;

    /// <summary>
    /// Rows in the order their events arrived; the animation walks them by index.
    /// </summary>
    List<DailyChallengeUIItem> _item_list = new List<DailyChallengeUIItem>();

    private float timespent;            // for animation
    private float duration = 1f;        // for animation
    private float delay = 3.0f;
    private float gridItemHeight = 100f;

    void Awake()
    {
        // The row height is taken from the grid so each scroll step moves exactly one cell.
        gridItemHeight = grid.cellHeight;
    }
    
    void OnEnable()
    {
        Events.instance.AddListener<SendDailyChallengeDataEvent>(OnSendDailyChallengeData);
    }
    
    void OnDisable()
    {
        Events.instance.RemoveListener<SendDailyChallengeDataEvent>(OnSendDailyChallengeData);
    }

    void OnSendDailyChallengeData(SendDailyChallengeDataEvent e)
    {   
        if(clone == null) {
            return;
        }
        
        // The template is activated only while it is copied, so the new row starts active; it is
        // hidden again below.
        clone.SetActive(true);

        GameObject go = Instantiate(clone, clone.transform.position, clone.transform.rotation) as GameObject;
        go.transform.parent = grid.transform;
        go.transform.localScale = Vector3.one;

        DailyChallengeUIItem item = go.GetComponent<DailyChallengeUIItem>();
        Price reward = (Price)e.data["reward"];
        // A completed challenge shows "Completed" instead of its progress text, and GridAnimation
        // later finds completed rows by this exact label.
        string description = e.isCompleted ? "Completed" : (string)e.data["description"];
        string challengeName = (string)e.data["name"];
        item.set(challengeName, description, reward.gold);
        _item_list.Add(item);

        clone.SetActive(false);

		grid.Reposition();


        // Starts the animation when the last expected row arrives, and only if a container is
        // assigned.
        if(_item_list.Count == DailyChallengeManager.currentChallenges.Count && container != null) {
            BossResultUI.Singleton.nextButton.SetActive(false);
            StartCoroutine(GridAnimation());
        }

    }

    IEnumerator GridAnimation() {
        Vector3 initialPos = new Vector3(0,75,0);
        container.transform.localPosition = initialPos;

        int rewardGoldTotal = 0;
        for(int i = 0; i < _item_list.Count; i++) {

            // A completed row plays its feedback and waits 3 seconds before its reward joins the
            // total.
            if(_item_list[i].info.text == "Completed") {
                _item_list[i].PlayAnimation();
                yield return new WaitForSeconds(3.0f);
                rewardGoldTotal += _item_list[i].rewardValue;
                BossResultUI.Singleton.finishBigGold.text = rewardGoldTotal.ToString();
            }
            yield return new WaitForSeconds(delay);

            bool done = false;
            do {
                // The container moves up one row height per duration seconds of unscaled time, so
                // the scroll runs even at a time scale of zero. With a height of 100 and a
                // duration of 1 it moves about 100 units per second.
                timespent += Time.unscaledDeltaTime;

                float translation = Time.unscaledDeltaTime / duration * gridItemHeight;

                container.transform.localPosition = new Vector3(0, container.transform.localPosition.y + translation, 0);
            

                // The target for row i is the start height plus i + 1 rows: with a height of 100,
                // row 0 stops at 175 and row 1 at 275. Clamping removes any overshoot from the
                // last frame.
                if(container.transform.localPosition.y >= initialPos.y + (gridItemHeight * (i+1))) {
                    container.transform.localPosition = new Vector3(0, initialPos.y + (gridItemHeight * (i+1)), 0);
                    done = true;
                }

                yield return null;

            }while(!done);
        }

        BossResultUI.Singleton.DailyChallengeGridShown = true;
    }

}
