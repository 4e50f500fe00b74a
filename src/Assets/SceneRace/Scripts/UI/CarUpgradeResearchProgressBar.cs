using UnityEngine;
using System;

public class CarUpgradeResearchProgressBar : MonoBehaviour {
	[Serializable]
	public class UI {
		public UISprite progressBarBG;
		public UISprite progressBar;
		public UILabel lbValue;
		public UISprite researchIcon;
		public UISprite lockIcon;
	}

	private ResearchTopic _researchTopic;
	private bool _isLocked;
	
	public UI ui;

	void OnEnable() {
		Events.instance.AddListener<FillResearchPointsEvent>(OnFillResearchPoints);
	}

	void OnDisable() {
		Events.instance.RemoveListener<FillResearchPointsEvent>(OnFillResearchPoints);
	}
	
	public ResearchTopic researchTopic {
		get {
			return _researchTopic;
		}
		
		set {
			_researchTopic = value;

            if (_researchTopic == null)
            {
                Debug.LogWarning("Ther is no topic!!!");
                return;
            }

			ui.lbValue.text = string.Format("{0}/{1}", _researchTopic.currentPoints.ToString(), _researchTopic.points.ToString());
			ui.progressBar.fillAmount = _researchTopic.currentPointsInPercent;
		}
	}
	
	public bool isLocked {
		get {
			return _isLocked;
		}
		
		set {
			_isLocked = value;
			if (ui.lockIcon) {
				ui.lockIcon.gameObject.SetActive(value);
			}
			
			if (ui.researchIcon) {
				ui.researchIcon.gameObject.SetActive(!value);
			}
			
			if (ui.progressBar) {
				ui.progressBar.gameObject.SetActive(!value);
			}
		
			if (ui.lbValue) {
				ui.lbValue.gameObject.SetActive(!value);
			}
			
			if (ui.progressBarBG) {
				ui.progressBarBG.gameObject.SetActive(!value);
			}
		}
	}
	
	public bool isActive {
		get {
			return gameObject.activeSelf;
		}
		
		set {
			gameObject.SetActive(value);
		}
	}
	
	private void OnFillResearchPoints(FillResearchPointsEvent e) {
		if (_researchTopic != null && e.sender != null && e.sender.researchTopic == _researchTopic) {
			ui.progressBar.fillAmount = _researchTopic.currentPointsInPercent;
		}
	}
}
