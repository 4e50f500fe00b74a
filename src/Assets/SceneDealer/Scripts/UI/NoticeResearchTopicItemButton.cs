using UnityEngine;
using System.Collections;

public class NoticeResearchTopicItemButton : MonoBehaviour {
	public string category = "Engine";

	void OnClick() {
        StartCoroutine(IENotice());
    }
	
	IEnumerator IENotice() {
        yield return new WaitForEndOfFrame();
        ResearchTopic topic = GameManager.Player.car.getLastUnresearchedResearchTopic(category);
        if(topic != null)
            Events.instance.Raise(new NoticeUITopicItemEvent(topic.parentResearchTopicNode));
    }
}
