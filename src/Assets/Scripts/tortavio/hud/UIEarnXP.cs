/*
 * Animates an XP icon along a randomly chosen iTween path and fades it out. When its time is up it
 * credits boost XP and nitro, or destruction points, and deactivates itself. Destruction points
 * are added to the top panel at start, and the displayed total is updated only on arrival.
 * setActive re-runs Start so that a deactivated instance can be reused.
 */
using UnityEngine;

public class UIEarnXP : MonoBehaviour {

	public enum PointType{
		Boost = 0,
		Destruction = 1
	}
	
	public PointType pointType;
	
	public UISprite sprite;
	
	[HideInInspector]
	public TopPanel.UILevel uiLevel;
	
	public float speed = 1;
	public float fadeOutDamping = 0.1f;
	public int XP = 10;
	public Vector3 offset = new Vector3(0, -150,0);
	public float maxAmount = 45;
	
	private float startdist = 0;
	private float timer = 0;
	public iTween.EaseType easeType = iTween.EaseType.easeInOutSine;
	public int pathCount = 4;

	private bool setStartScale = true;
	private Vector3 startScale = Vector3.zero;
	// Use this for initialization
	void Start () {
		timer = 0;
		sprite.alpha = 1;
		sprite.transform.localPosition = offset;
		if(setStartScale){
			setStartScale = false;
			// The prefab's original scale is captured only once, so scaling on reuse does not
			// compound.
			startScale = sprite.transform.localScale;
		}
		
		sprite.transform.localScale = startScale;
		
		startdist = offset.sqrMagnitude;
		
	
		// With maxAmount 45, XP 10 gives 0.22, raised to 0.45; XP 90 gives a scale factor of 2.
		sprite.transform.localScale *= Mathf.Clamp((float)this.XP/maxAmount, 0.45f, 10.0f);

		// Random.Range on ints excludes the upper bound, so with pathCount 4 the names run from
		// BPPath1 to BPPath4, or DPPath1 to DPPath4.
		Vector3[] pathVector = iTweenPath.GetPath((this.pointType == PointType.Boost ? "BP":"DP")+"Path" + Random.Range(1,pathCount+1));
		iTween.MoveTo(sprite.gameObject, iTween.Hash("path",pathVector, "time", speed, "isLocal", false, "easeType", easeType, "movetopath", false, "oncomplete", "OnComplete"));
		
		if(this.pointType == PointType.Destruction){
			TopPanel.Singleton.DestructionPoints += this.XP;
		}
	}
	
	void OnComplete(){
		
	}
	
	// Update is called once per frame
	void Update () {
		timer += Time.deltaTime;
		sprite.alpha = Mathf.Lerp(sprite.alpha, 0, Time.deltaTime * fadeOutDamping);
		
		// speed is both the iTween duration and this timer limit, so crediting happens when the
		// move ends.
		if(timer >= speed){
			if(this.pointType == PointType.Boost){
				int xp = GameManager.Player.xp + this.XP;
			
				Events.instance.Raise(new PlayerAddNitroEvent(this.XP));
				
				GameManager.Player.xp = xp;
				if(this.uiLevel.bg != null){
					this.uiLevel.bg.color = Color.white;
				}
			}else{
				TopPanel.Singleton.DestructionPointsDisplay += this.XP;
			}
			uiLevel.refreshUI();
			this.setActive = false;
		}
		
	}
	
	public bool setActive{
		get{
			return this.gameObject.activeSelf;
		}
		set{
			// Start re-runs only after the first Start has captured the scale.
			if(value && !setStartScale){
				this.Start();
			}
			this.gameObject.SetActive(value);
		}
	}
	
	public int getXPRatio(){
		return GameManager.Player.car.nitro.properties.maxCapacity;
	}
}
