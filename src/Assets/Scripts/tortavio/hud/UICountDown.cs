/*
 * Plays a countdown as a chain of panels, each animated by separate scale, move and alpha
 * animators. A UICountDownEvent Show restarts the chain and any other action stops it. Update
 * advances the current entry and then moves to the next once all three of its animators finish.
 * OnNext fires for each later step, and the last one raises UICountDownEndEvent.
 */
using UnityEngine;

public class UICountDown : MonoBehaviour {
	public delegate void VoidDelegate();
	public static VoidDelegate OnNext;
	
	[System.Serializable]
	public class CountDownSprite{
		public FMODAudioPlayOneShot audio;
		public UIPanel panel;
		public ScaleAnimator scale;
		public MoveAnimator move;
		public AlphaAnimator alpha;
		
		public bool isDone{
			set{
				// Setting false rewinds all three animators and re-enables the panel; setting true
				// jumps them to their end pose. Either way the panel pose is written at once.
				panel.enabled = !value;
				alpha.isDone = value;
				scale.isDone = value;
				move.isDone = value;
				panel.transform.localScale = scale.scale;
				panel.transform.localPosition = move.pos;
				panel.alpha = alpha.alpha;
			}
			get{
				bool result = scale.isDone && move.isDone && alpha.isDone;
				
				// Reading the state has a side effect: the panel is disabled as soon as every
				// animator has finished.
				if(result && panel.enabled){
					panel.enabled = false;
				}
				return result;
			}
		}
		
		public void play(){
			if(audio != null){
				audio.play();
			}
			scale.play();
			move.play();
			alpha.play();
		}
		
		public void update(){
			scale.update();
			move.update();
			alpha.update();
			
			panel.transform.localScale = scale.scale;
			panel.transform.localPosition = move.pos;
			panel.alpha = alpha.alpha;
		}
	}
	
	[System.Serializable]
	public class ScaleAnimator{
		public AnimationCurve curve;
		private float position = 0;
		
		public float from = 1;
		public float to = 1;
		
		public float speed = 1;
		
		public bool isDone{
			set{
				position = value == false ? 0 : 1;
			}
			get{
				return position >= 1;
			}
		}
		
		public void play(){
			position = 0;
		}
		
		public void update(){
			// Position runs from 0 to 1 in 1/speed seconds, so speed 2 finishes in half a second.
			position += Time.deltaTime * speed;
			position = Mathf.Clamp(position, 0.0f, 1.0f);
		}
		
		public Vector3 scale{
			get{
				// The clamped curve value is mapped onto from..to: a curve value of 0.5 with from
				// 2 and to 1 gives a uniform scale of 1.5.
				return new Vector3(1, 1, 1) * Calculator.Map(Mathf.Clamp(curve.Evaluate(position), 0.0f, 1.0f), 0.0f, 1.0f, from, to);
			}
		}
	}
	
	[System.Serializable]
	public class MoveAnimator{
		public AnimationCurve curve;
		public Vector3 from;
		public Vector3 to;
		
		public float speed = 1;
		
		private float position = 0;
		
		public bool isDone{
			set{
				position = value == false ? 0 : 1;
			}
			get{
				return position >= 1;
			}
		}
		
		public void play(){
			position = 0;
		}
		
		public void update(){
			position += Time.deltaTime * speed;
			position = Mathf.Clamp(position, 0.0f, 1.0f);
		}
		
		public Vector3 pos{
			get{
				float t = Mathf.Clamp(curve.Evaluate(position), 0.0f, 1.0f);
				
				return Vector3.Lerp(from, to, t);
			}
		}
	}
	
	[System.Serializable]
	public class AlphaAnimator{
		public AnimationCurve curve;
		private float position = 0;
		
		public float speed = 1;
		
		public bool isDone{
			set{
				position = value == false ? 0 : 1;
			}
			get{
				return position >= 1;
			}
		}
		
		public void play(){
			position = 0;
		}
		
		public void update(){
			position += Time.deltaTime * speed;
			position = Mathf.Clamp(position, 0.0f, 1.0f);
		}
		
		public float alpha{
			get{
				return Mathf.Clamp(curve.Evaluate(position), 0.0f, 1.0f);
			}
		}
		
	}
	
	public UIPanel panel;
	public CountDownSprite[] counts;
	
	private int currentIndex = 0;
	private bool _isDone = true;
	
	void OnEnable()
	{
		Events.instance.AddListener<UICountDownEvent>(OnUICountDown);
	}
	
	void OnDisable()
	{
		Events.instance.RemoveListener<UICountDownEvent>(OnUICountDown);
	}
	
	void OnUICountDown(UICountDownEvent e)
	{
		if(e.action == UICountDownEvent.Action.Show)
		{
			restart();
		}else{
			_isDone = true;
		}
	}
	
	public void restart(){
		// counts must hold at least one entry, because playing begins with counts[0]. Every entry
		// is rewound first so that the done checks in next start out false.
		this.currentIndex = 0;
		foreach(CountDownSprite sprite in counts)
		{
			sprite.isDone = false;
		}
		this._isDone = false;
		this.currentCount.play();
	}
	
	private void next()
	{
		if(currentCount.isDone){
			this.currentIndex ++;
			// Clamping keeps the index on the last entry. With three entries, after entry 2
			// finishes the index stays 2, and since that entry is already done the end branch
			// runs.
			this.currentIndex = Mathf.Clamp(currentIndex, 0, this.counts.Length-1);
			
			if(currentCount.isDone && this.currentIndex >= this.counts.Length-1){
				this._isDone = true;
				Events.instance.Raise(new UICountDownEndEvent());
			}else{
				this.currentCount.play();
				
				if(OnNext != null){
					OnNext();
				}
			}
		}
	}
	
	private CountDownSprite currentCount{
		get{
			return counts[currentIndex];
		}
	}
	
	void Update()
	{
		if(!_isDone){
			currentCount.update();
			this.next();
		}
		
		// The root panel is active only while a countdown is running.
		if(panel.gameObject.activeSelf != !_isDone){
			panel.gameObject.SetActive(!_isDone);
		}
	}


}
