using UnityEngine;

public class SkipRace : MonoBehaviour {
    public GameObject cancel;
    public GameObject skip;
    public GameObject label1;
    public GameObject label2;
    private bool confirm;
    public string toScene;

    void OnEnable() {
        label1.SetActive(true);
        label2.SetActive(false);
        confirm = false;
    }
    
    void Start() {
        UIEventListener.Get(cancel).onClick += CancelClick;
        UIEventListener.Get(skip).onClick += SkipClick;
	}

    void SkipClick(GameObject go)
    {
        if (confirm) {
            AchievementManager.Singleton.achievement.completingAchievement.check("RaceTrack");
            SceneFadeInOut FINISH = (SceneFadeInOut)FindObjectOfType(typeof(SceneFadeInOut));
            if (FINISH)
            {
                FINISH.toScene = toScene;
                FINISH.showUIBySceneEnding = false;
                FINISH.setState(SceneFadeInOut.State.SceneEnding);
                FINISH.alpha = 1;

                GameManager.previewSceneData.SceneName = Application.loadedLevelName;
                if(GameManager.Player.car!=null && GameManager.Player.car.vehicleController!=null){
                    GameManager.previewSceneData.playerPosition = GameManager.Player.car.vehicleController.transform.position;
                    GameManager.previewSceneData.playerRotation = GameManager.Player.car.vehicleController.transform.rotation;
                }
            } else {
                GameManager.LoadLevel(toScene);
            }
        } else {
            confirm = true;
            label1.SetActive(false);
            label2.SetActive(true);
        }
    }

    void CancelClick(GameObject go)
    {
        gameObject.SetActive(false);
    }
}
