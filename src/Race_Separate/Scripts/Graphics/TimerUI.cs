/*
 * Displays a race timer that counts down from a start value or up from zero, depending on
 * TimerStartEvent. It moves into a critical mode near the end or past a limit. The first instance
 * to wake becomes Singleton, which the static accessors read, returning fallback values when no
 * instance exists. Start and stop events arrive through Events while the component is enabled.
 * Each Update advances the time unless paused and formats it into two labels. In critical mode it
 * plays an alert sound, enables a scale tween, can blink, and near the end of a countdown hands
 * the display over to a countdown overlay through UICountDownEvent.
 */
using UnityEngine;

public class TimerUI : MonoBehaviour 
{
	/// <summary>
	/// In countdown mode the timer is critical below this many seconds; when counting up it is
	/// critical above it.
	/// </summary>
	public float criticalThreshold = 20.0f;

    /// <summary>
    /// Seconds left at which a countdown switches to the countdown overlay.
    /// </summary>
    public float countDownThreshold = 5.0f;
	
	public FMODAudioPlayer 	criticalAudio;
	
	public bool blinkEnabled = false;
	public float blinkSpeed = 1.0f;

    public static TimerUI Singleton { get; private set; }
	
	public UISprite			timeBg;
	public UISprite         timeIcon;
	public UILabel 			time;
	public UILabel 			fullScreenTime;
	public GameObject 		blink;
	public GameObject 		visibility;
	
	public TweenScale              tweenScale;
	
	private float           _currentTime;
	private float 			_totalTime;
	private float 			_startTime;
    private float           _timeSinceTimerStart;
	
	public bool pause
	{
		get
		{
			return _pause;	
		}
		
		set
		{
			_pause = value;	
		}
	}
	
	bool _pause = false;

    /// <summary>
    /// Latches so the Show and Hide events for the countdown overlay are each raised once per
    /// transition.
    /// </summary>
    bool _count_down_is_playing = false;
	
	private bool _countDown = true;
	
	float blinkTimer = 0;

    bool blinkState = true;
	
	void Awake()
	{
		// The first instance keeps the slot; later ones do not replace it.
		if(Singleton == null)
		  Singleton = this;
		
		
		if(tweenScale != null)
			tweenScale.enabled = false;
		
		// The timer starts hidden, with its panel alpha at 0.
		isActive = false;
	}
	
	public void init(bool _countDown, float _startValue)
	{
		isActive = true;
		
		_currentTime    = _startValue;
		this._countDown = _countDown;
		
		// Counting up always starts from zero, whatever start value is given.
		if(!_countDown)
			_currentTime = 0;
	}
	
	void OnEnable() {
		Events.instance.AddListener<TimerStartEvent>(OnTimerStart);
		Events.instance.AddListener<TimerStopEvent>(OnTimerStop);
	}
	
	void OnDisable() {
		Events.instance.RemoveListener<TimerStartEvent>(OnTimerStart);
		Events.instance.RemoveListener<TimerStopEvent>(OnTimerStop);
	}

	// Listener
	private void OnTimerStart(TimerStartEvent e) {
		criticalThreshold = e.criticalThreshold;
	    init(e.countDown, e.time);	
		
		pause = false;
		
		isActive = true;
		
		// A value above 0 here starts the _timeSinceTimerStart clock in Update.
		_startTime = Time.timeSinceLevelLoad;
	}

	private void OnTimerStop(TimerStopEvent e) {
		pause = true;
		
		isActive = !e.hide;
	}
	
	public bool timeOut
	{
		get
		{
			// A small tolerance, so a float that is almost zero still counts as timed out.
			return _currentTime <= 0.00001f;
		}
	}
	
	
	public bool isActive
	{
		get
		{
			// Visibility is read from the panel's alpha rather than the GameObject's active flag.
			return uiPanel.alpha > 0 ? true : false;
		}
		
		set
		{
			uiPanel.alpha = value ? 1 : 0;
			
			time.color = Color.white;
		}
	}
	
	public UIPanel uiPanel;
	
	public static float CurrentTime
    {
        get
        {
            float _value = 0;

            if (Singleton)
                _value = Singleton._currentTime;

            return _value;
        }
    }
	
	public static float GetCurrentTimeAndStop
    {
        get
        {
            if (Singleton)
                Singleton.pause = true;
			
			// Reading this property also pauses the timer as a side effect.
			float _value = 0;

            if (Singleton)
                _value = Singleton._currentTime;

            return _value;
        }
    }
	
	public static float TotalTime
	{
        get
        {
            // With no instance, this falls back to the time since the level loaded.
            float _value = Time.timeSinceLevelLoad;
			
            if (Singleton)
                _value = Singleton._totalTime;

            return _value;
        }
	} 
	
	public static float StartTime
	{
		get
		{
	        // With no instance, TotalTime's fallback applies, which is the time since the level
	        // loaded.
	        float _value = TotalTime;
	
	        if (Singleton)
	            _value = Singleton._startTime;
	
	        return _value;
		}
	}

    public static float TimeSinceTimerStarted
    {
        get
        {
            // -1 tells callers that there is no timer instance.
            float _value = -1;

            if (Singleton)
                _value = Singleton._timeSinceTimerStart;

            return _value;
        }
    }

	// Update is called once per frame
	void Update () 
	{	
        // Brings the time display back while a fader exists. It uses the visibility object when
        // one is assigned, and otherwise sets the label and background alpha.
        if(isActive && SceneFadeInOut.Singleton != null && time.alpha != 1)
        {
            if (visibility == null)
            {
                time.alpha = 1;
                timeBg.alpha = 1;
            }
            else
            {
                visibility.SetActive(true);
            }
        }

        if (!_pause)
		{
			if(isActive)
			{
				if(_countDown)
				{
					_currentTime -= Time.deltaTime;

                    // Once the timer is at zero, each frame's subtraction takes it below zero
                    // again, so the timeout event is raised every frame from then on, but only
                    // after the first 2 seconds of the level.
                    if(_currentTime < 0)
                    {
                        _currentTime = 0;
					
                        if(Time.timeSinceLevelLoad > 2)
						    Events.instance.Raise(new TimerTimeoutEvent());
                    }

					set(_currentTime);
					
				}
				else
				{
					_currentTime += Time.deltaTime;
					
					set(_currentTime);
				}
			}
			
			// Total time grows only while unpaused, even when the timer is hidden.
			_totalTime += Time.deltaTime;
		}

        if(_startTime > 0)
        {
            // This clock ignores the pause and keeps running from the first start.
            _timeSinceTimerStart += Time.deltaTime;
        }

        // Critical means below the threshold when counting down or above it when counting up. With
        // a threshold of 20, a countdown at 19.5 and a count-up at 20.5 are both critical.
        if ((_countDown && _currentTime < criticalThreshold && isActive) || (!_countDown && _currentTime > criticalThreshold && isActive))
        {
            if (criticalAudio != null && !criticalAudio.isPlaying)
                criticalAudio.play();

            if (tweenScale != null)
                tweenScale.enabled = true;
			
			if(blinkEnabled)
			{
	            blinkTimer += Time.deltaTime;
	
	            // Toggles the blink object every blinkSpeed seconds and raises a
	            // TimerCriticalEvent at each toggle.
	            if (blinkTimer > blinkSpeed && blink != null)
	            {
	                blinkTimer = 0;
					
	                blinkState = !blinkState;
	
	                NGUITools.SetActive(blink, blinkState);
					
					Events.instance.Raise(new TimerCriticalEvent(_currentTime));
	            }
			}

            NGUITools.SetActive(fullScreenTime.gameObject, false);

            if (_countDown && _currentTime <= countDownThreshold)
            {
            	if(!_count_down_is_playing)
            	{
            		Events.instance.Raise(new UICountDownEvent(UICountDownEvent.Action.Show));
            		_count_down_is_playing = true;

                    // The regular time sprites are hidden while the countdown overlay shows.
                    time.alpha = 0;
                    timeBg.alpha = 0;
                    timeIcon.alpha = 0;
            	}
                else
                  return; 
            }
        }
        else
        {
            if (criticalAudio != null && criticalAudio.isPlaying)
                criticalAudio.stop();

            if (tweenScale != null)
            {
                tweenScale.Reset();

                tweenScale.enabled = false;
            }

            NGUITools.SetActive(fullScreenTime.gameObject, false);

            // Leaving the critical range undoes the countdown overlay and restores the time
            // sprites.
            if (_count_down_is_playing)
            {
            	Events.instance.Raise(new UICountDownEvent(UICountDownEvent.Action.Hide));
               	_count_down_is_playing = false;

                time.alpha = 1;
                timeBg.alpha = 1;
                timeIcon.alpha = 1;
            }
        }
	}
	
	/// <summary>
	/// The default format gives three two-digit fields; the formatted string fills both labels.
	/// </summary>
	public void set(float _time, string format = "{0:00}:{1:00}:{2:00}")
	{
		time.text = Calculator.ToTime(_time, format);
		fullScreenTime.text = time.text;
	}
}
