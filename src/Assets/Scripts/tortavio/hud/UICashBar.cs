/*
 * Shows the player's cash in a label and plays a gain or spend particle effect when a
 * CashValueChangedEvent arrives. The handler only stores the gap between real and shown cash in
 * stash and sets a flag; Update turns the flag into one coroutine, which waits a frame, fires the
 * effect and rewrites the label.
 */
using UnityEngine;
using System.Collections;

public class UICashBar : MonoBehaviour {

	public UILabel lb_value;
	public ParticleSystem gainEffect;
	public ParticleSystem useEffect;
	
	//display value + stash is the current cash value
	private int stash = 0;
	
	//for display value
	private int currentCash;
	
	private bool playAnimation = false;
	
	public string format = "[$] {0}";
	
	private static UICashBar singleton = new UICashBar();
	private UICashBar() {}
	public static UICashBar Singleton()
	{
		return UICashBar.singleton;
	}
	
	
	void Awake()
	{
		if(UICashBar.singleton == null){
			UICashBar.singleton = this;
		}
	}
	
	public void UpdateCash() {
		this.currentCash = GameManager.Player.cash;
		this.lb_value.text =  string.Format(this.format, this.currentCash.ToString());
	}
	
	void OnEnable(){
		
		// Enabling clears any pending difference and shows the current cash at once.
		this.stash = 0;
		this.currentCash = GameManager.Player.cash;
		this.lb_value.text = string.Format(this.format, this.currentCash.ToString());
		
		Events.instance.AddListener<CashValueChangedEvent>(OnCashValueChanged);
	}
	
	void OnDisable()
	{
		Events.instance.RemoveListener<CashValueChangedEvent>(OnCashValueChanged);
	}
	
	void OnCashValueChanged(CashValueChangedEvent e)
	{
		this.stash = GameManager.Player.cash - this.currentCash;
		playAnimation = true;
	}
	
	void Update()
	{
		if(playAnimation){
			// The sign of stash picks the effect: shown 100 and real 70 give -30 and the spend
			// effect, while a zero difference still plays the gain effect.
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
		// The flag is cleared before the first yield, which runs inside StartCoroutine, so Update
		// starts only one coroutine per event.
		playAnimation = false;
		yield return new WaitForSeconds(0.0f);
		
		if(gainEffect)
			gainEffect.Play();
		//clear stash - update current cash to display
		this.stash = 0;
		currentCash = GameManager.Player.cash;
		this.lb_value.text = string.Format(this.format, this.currentCash.ToString());
	}
	
	IEnumerator PlayUseAnimation()
	{
		playAnimation = false;
		yield return new WaitForSeconds(0.0f);
		
		if(useEffect)
			useEffect.Play();
		//clear stash - update current cash to display
		this.stash = 0;
		currentCash = GameManager.Player.cash;
		this.lb_value.text = string.Format(this.format, this.currentCash.ToString());
	}

}
