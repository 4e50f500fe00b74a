/*
 * Shows the lock overlay, its info labels and the research topic name while the selected car's
 * pattern is locked, and hides them otherwise. It refreshes on enable, on car selection, and when
 * a dialog with ID research_tree is cancelled.
 */
using UnityEngine;

public class UICarLockInterface : MonoBehaviour {
	public UILabel info;
	public UILabel LevelInfo;
	public UISprite lockSprite;

	void OnEnable () {
		Events.instance.AddListener<CarSelectedEvent>(OnCarSelected);
		setActive(GameManager.Player.car);

		Events.instance.AddListener<UIDialogActionEvent>(OnUIDialogAction);
	}

	void OnDisable () {
		Events.instance.RemoveListener<CarSelectedEvent>(OnCarSelected);
		Events.instance.RemoveListener<UIDialogActionEvent>(OnUIDialogAction);
	}

	void OnCarSelected(CarSelectedEvent e){
		setActive(e.car);
	}

	void OnUIDialogAction(UIDialogActionEvent e){
		if(e.sender.ID == "research_tree")
		if(e.action == UIDialogActionEvent.Action.Cancel)
		setActive(GameManager.Player.car);
	}
	private void setActive(Car car){
		// A locked car turns all three overlay elements on; the topic name is written only when a
		// research topic exists.
		bool active = !car.pattern.isLocked;
		info.gameObject.SetActive(!active);
		LevelInfo.gameObject.SetActive(!active);
		lockSprite.gameObject.SetActive(!active);

		if(!active){
			ResearchTopic topic = car.pattern.researchTopic;
			if(topic != null){
				LevelInfo.text = topic.topicName;
			}

		}

	}
}
