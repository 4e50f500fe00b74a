/*
 * Shows a two-part banner, a big line and a small line, that fades in, stays for displayTime and
 * fades out. show picks colours by type name, sets the text, activates the object and enters
 * FadeIn. Update then moves FadeIn, Display, FadeOut and back to None, and timing uses
 * GameManager.Pause.realDeltaTime. Fading out to zero deactivates the object, which stops its
 * Update until the next show.
 */
using UnityEngine;

public class NotificationUI : MonoBehaviour {
	
	public UISprite bigNoty;
	
		public UISprite smallNoty;
	
		public UILabel bigNotyText;
	
		public UILabel smallNotyText;
	
		float _alpha;
	
		/// <summary>
		/// Seconds left in the Display phase.
		/// </summary>
		float _currentTime;
	
		public float fadeInSpeed = 1;
	
		public float fadeOutSpeed = 1;
	
		public float displayTime = 3;
	
		public NotificationUIType[] notificationUITypes;
	
		public float currentTime
	
		{
	
			get
	
			{
	
				return _currentTime;
	
			}
	
		}
	
		public enum State
	
		{
	
			FadeIn,
	
			FadeOut,
	
			Display,
	
			None,
	
		}
	
		State _state = State.None;
	
		public State state
	
		{
	
			get
	
			{
	
				return _state;
	
			}
	
			set
	
			{
	
				_state = value;
	
			} 
	
		}
	
		

		public bool isActive
	
		{
	
			get
	
			{
	
				return gameObject.activeSelf;
	
			} 
	
		}
	
		

		
	
		/// <summary>
		/// When false, the banner stays in Display with the timer at 0 until something else changes
		/// the state.
		/// </summary>
		bool _canFadeOut = true;
		
		// Use this for initialization
	
		void Start ()
	
		{
	
		}
	
		
	
		// Update is called once per frame
	
		void Update ()
	
		{
	
			switch(_state)
	
			{
	
				case State.FadeIn:
	
					fadeIn();
	
				break;
	
				case State.Display:
	
					display();
	
				break;
	
				case State.FadeOut:
	
					fadeOut();
	
				break;
	
			}
	
			
	
			// Stretches both backgrounds each frame to twice the screen width, so they still cover
			// it after a resolution change.
			bigNoty.transform.localScale = new Vector3(Screen.width * 2, bigNoty.transform.localScale.y, bigNoty.transform.localScale.z) ;
	
			smallNoty.transform.localScale = new Vector3(Screen.width  * 2, smallNoty.transform.localScale.y, smallNoty.transform.localScale.z) ;
	
		}
	
		
	
		public void show(string _bigNotyText, string _smallNotyText, string type = "alert", bool _fadeOut = true)
	
		{
			Debug.Log("SHOW");
			
			_canFadeOut = _fadeOut;
			
			NotificationUIType _notificationUIType = null;
			
	
			// The first type whose name matches is used. If none matches, the colours keep
			// whatever they were set to last.
			foreach(NotificationUIType _notificationUIT in notificationUITypes)
			{
				if(_notificationUIT.name == type)
				{
					_notificationUIType = _notificationUIT;
					break;
				}
			}
			
			if(_notificationUIType != null)
			{
		
				bigNotyText.color = _notificationUIType.bigNotyTextColor;
			
				smallNotyText.color = _notificationUIType.smallNotyTextColor;
			
				bigNoty.color = _notificationUIType.bigNotyBGColor;
			
				smallNoty.color = _notificationUIType.smallNotyBGColor;
			}
			
			bigNotyText.text = _bigNotyText;
			
			smallNotyText.text = _smallNotyText;
			
			gameObject.SetActive(true);
			
			_state = State.FadeIn;
			
			// Alpha restarts at 0, so calling show again while a banner is visible restarts the
			// fade in.
			_alpha = 0;
			
		}
		
		
		
		
	void fadeIn()
	
		{
			
			// Alpha rises by fadeInSpeed per second, so speed 1 takes about a second and speed 2
			// about half a second. The clamp makes alpha reach exactly 1, which the check below
			// relies on.
			_alpha = Mathf.Clamp(_alpha + GameManager.Pause.realDeltaTime * fadeInSpeed, 0, 1);
			
			setAlpha(_alpha);
	
			
	
			if(_alpha == 1)
				{
					
					_state = State.Display;
	
					_currentTime = displayTime;
		
				}
	
			
	
		}
	
		
	
		void display()
	
		{
	
			// The clamp makes the timer reach exactly 0 instead of going negative.
			_currentTime = Mathf.Clamp(_currentTime - GameManager.Pause.realDeltaTime, 0, displayTime);
	
			
	
			if(_currentTime == 0 && _canFadeOut)
	
				{
	
					_state = State.FadeOut;
	
				}
	
			
	
		}
	
		
	
		void fadeOut()
	
		{
			
			_alpha = Mathf.Clamp(_alpha - GameManager.Pause.realDeltaTime * fadeOutSpeed, 0, 1);
			
			setAlpha(_alpha);
	
			
	
			if(_alpha == 0)
	
				{
	
					_state = State.None;
	
					_currentTime = 0;
	
					gameObject.SetActive(false);
	
				}
	
			
	
		}
	
		
	
		/// <summary>
		/// Applies one alpha to both labels and both sprites.
		/// </summary>
		public void setAlpha(float _value)
	
		{
	
			_alpha = _value;
	
			
	
			bigNotyText.alpha = _alpha;
	
			smallNotyText.alpha = _alpha;
	
	
	
			bigNoty.alpha = _alpha;
	
			smallNoty.alpha = _alpha;
	
		}
	
	
	
		/// <summary>
		/// One named colour scheme that show can select by its type argument.
		/// </summary>
		[System.Serializable]
	
		public class NotificationUIType
	
		{
	
			public string name = "Default";
	
			
	
			public Color bigNotyBGColor = Color.white;
	
			public Color bigNotyTextColor = Color.black;
	
	
	
			public Color smallNotyBGColor = Color.gray;
	
			public Color smallNotyTextColor = Color.black;	
	
		}
	
	}
