/*
 * Shows the player's gold in a label and plays a gain or spend particle effect on
 * GoldValueChangedEvent. The handler stores the gap between real and shown gold in stash and sets
 * a flag; Update starts one coroutine, which waits a frame, fires the effect and rewrites the
 * label.
 */
using UnityEngine;
using System.Collections;

public class UIGoldBar : MonoBehaviour {

	public UILabel lb_value;
	public ParticleSystem gainEffect;
	public ParticleSystem useEffect;
	
	
	//display value + stash is the current gold value
	private int stash = 0;
	
	//for display value
	private int currentGold;
	
	private bool playAnimation = false;
	
	public string format = "[G] {0}";
	
	private static UIGoldBar singleton = new UIGoldBar();
	private UIGoldBar() {}
	public static UIGoldBar Singleton()
	{
		return UIGoldBar.singleton;
	}
	
	
	void Awake()
	{
		if(UIGoldBar.singleton == null){
			UIGoldBar.singleton = this;
		}
	}
	
	public void UpdateGold() {
		this.currentGold = GameManager.Player.gold;
		this.lb_value.text =  string.Format(format, GameManager.Player.gold.ToString());
	}
	
	void OnEnable(){
		
		this.currentGold = GameManager.Player.gold;
		this.lb_value.text = string.Format(format, GameManager.Player.gold.ToString());
		
		Events.instance.AddListener<GoldValueChangedEvent>(OnGoldValueChanged);
	}
	
	void OnDisable()
	{
		Events.instance.RemoveListener<GoldValueChangedEvent>(OnGoldValueChanged);
	}
	
	void OnGoldValueChanged(GoldValueChangedEvent e)
	{
		this.stash = GameManager.Player.gold - this.currentGold;
		playAnimation = true;
	}
	
	void Update()
	{
		if(playAnimation){
			// Shown 50 and real 80 give +30 and the gain effect; a negative difference plays the
			// spend effect.
			if(stash >= 0){
				StartCoroutine(PlayGainAnimation());
			}
			else{
				StartCoroutine(PlayUseAnimation());
			}
		}
	}
	
	IEnumerator PlayGainAnimation()
	{
		// The flag is cleared before the first yield, so each event starts only one coroutine.
		playAnimation = false;
		yield return new WaitForSeconds(0.0f);
		
		if(gainEffect)
			gainEffect.Play();
		//clear stash - update current gold to display
		this.stash = 0;
		currentGold = GameManager.Player.gold;
		this.lb_value.text = string.Format(format, currentGold.ToString());
	}
	
	IEnumerator PlayUseAnimation()
	{
		playAnimation = false;
		yield return new WaitForSeconds(0.0f);
		
		if(useEffect)
			useEffect.Play();
		//clear stash - update current gold to display
		this.stash = 0;
		currentGold = GameManager.Player.gold;
		this.lb_value.text = string.Format(format, currentGold.ToString());
	}

}
