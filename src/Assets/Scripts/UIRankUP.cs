/*
 * Shows a rank-up banner when a RankUpEvent arrives. It fills in the star title and gold reward,
 * credits the gold and, if FuelManager allows it, fuel; Update then fades the panel in, holds it
 * and fades it out. alphaTo acts as the phase: 1 fades in, -1 holds, 0 fades out.
 */
using UnityEngine;

public class UIRankUP : MonoBehaviour {
    public static UIRankUP Singleton {
        get;
        private set;
    }

    public UIPanel panel;
    public UILabel uiTitle;
    public UILabel uiReward;
    string _previewTitle;

    public float fadeInDamping = 1f;
    float alphaTo = 1f;

    public int reward = 1; //gold
    public string rewardFormat = "[+][G]{0}";

    public float timeout = 3f;
    private float timer = 5f;


    /// <summary>
    /// Each Awake overwrites Singleton, so the last instance to wake wins.
    /// </summary>
    void Awake() {
        Singleton = this;
    }

	void Start () {
        NGUITools.SetActive(panel.gameObject, false);
    }

    void OnEnable() {
        Events.instance.AddListener<RankUpEvent>(OnRankUp);
    }

    void OnDisable() {
        Events.instance.RemoveListener<RankUpEvent>(OnRankUp);
    }

    void OnRankUp(RankUpEvent e) {
        uiTitle.text = e.starTitle.name.ToUpper();
        uiReward.text = string.Format(rewardFormat, reward);
        panel.alpha = 0;
        alphaTo = 1;
        // timer starts at 4, so with the default timeout of 3 the hold phase ends on its first
        // frame.
        timer = 4;
        NGUITools.SetActive(panel.gameObject, true);
        GameManager.Player.gold += reward;

        if (FuelManager.Singleton && FuelManager.Singleton.getFuelByRankUp) {
            FuelManager.Singleton.addFuel();
        }

        Debug.Log("hh");
    }

    /// <summary>
    /// At fadeInDamping 1 the fade-in takes about one second, and the objects in
    /// SceneFadeInOut.UIHideOnPause are hidden on every fade-in frame. Deactivating the panel after
    /// the fade-out is what ends these updates.
    /// </summary>
    void Update() {
        if (!panel.gameObject.activeSelf)
            return;

        if (alphaTo == 1) {
            panel.alpha += Time.deltaTime * fadeInDamping;
            if (panel.alpha > .99f) {
                alphaTo = -1;

                //hide on pause
                if (SceneFadeInOut.Singleton != null) {
                    foreach (GameObject go in SceneFadeInOut.Singleton.UIHideOnPause) {
                        if (go == null)
                            continue;
                        NGUITools.SetActive(go, false);
                    }
                }
            }
            //hide immediately
            if (SceneFadeInOut.Singleton != null) {
                foreach (GameObject go in SceneFadeInOut.Singleton.UIHideOnPause) {
                    if (go == null)
                        continue;
                    NGUITools.SetActive(go, false);
                }
            }

        } else if (alphaTo == -1) {
            timer += Time.deltaTime;
            if (timer >= timeout) {
                alphaTo = 0;
                timer = 0;
            }
        } else if (alphaTo == 0) {
            panel.alpha -= Time.deltaTime * fadeInDamping;
            if (panel.alpha <= .01f) {
                NGUITools.SetActive(panel.gameObject, false);
            }
        }
    }
}
