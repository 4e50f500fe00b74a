/*
 * Plays a level-up banner each time it is enabled. It shows the player's level and fades the panel
 * in at fadeInDamping per second. After waitTime seconds it fades the panel out at fadeOutDamping
 * and deactivates itself. Start deactivates it, so it appears only when enabled from elsewhere.
 */
using UnityEngine;

public class UILevelUP : MonoBehaviour {
	
	public UILabel level;
	
	public UIPanel panel;
	
	private float currentTime;
	
	public float fadeInDamping 	= 1;
	
	public float fadeOutDamping = 1;
	
	public float waitTime = .5f;
	
	private float alphaTo = 1f;
	
	// Use this for initialization
	void Start () {
		gameObject.SetActive(false);
		
	}
	
	void OnEnable() {
		if(GameManager.Player == null) return;
		level.text = GameManager.Player.level.ToString();
		panel.alpha = 0f;
		alphaTo = 1f;
		currentTime = waitTime;
	}
	
	// Update is called once per frame
	void Update () {
		// alphaTo works as a phase flag. With fadeInDamping 1, the fade-in takes about one second
		// before the flag switches at alpha 0.99.
		if(alphaTo == 1f) {
			
			panel.alpha += Time.deltaTime * fadeInDamping;
					
			if(panel.alpha > .99f) {
				alphaTo = 0f;
			}
		}else {
			currentTime -= Time.deltaTime;
			if(currentTime < 0) {
				panel.alpha -= Time.deltaTime * fadeOutDamping;
				if(panel.alpha < .01f) {
					gameObject.SetActive(false);
				}
			}
		}
	}
}
