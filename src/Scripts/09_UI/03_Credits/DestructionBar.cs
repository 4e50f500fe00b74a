/*
 * Fills a bar by Value over maxValue and, when the bar is full and hyper mode is enabled, shows a
 * blinking hyper sprite. The first instance to run Start becomes Singleton.
 */
using UnityEngine;

public class DestructionBar : MonoBehaviour {

    public static DestructionBar Singleton { get; private set; }

	public UISprite bar;
   	public float fadeinTime = 1f;
	public float fadeoutTime = 0.6f;

	public int maxValue = 200;
	public bool hyperModeEnabled = true;

	[HideInInspector]
	public bool isHyper;

	public UISprite hyper;

	private bool up = false;
	private int value;

	public int Value {
		get{ return value;}
		set{
			this.value = value;
			// Value 150 with maxValue 200 gives a fill of 0.75; the hyper sprite shows only at a
			// fill of 1 or more.
			bar.fillAmount = (float)value/(float)maxValue;
			if(hyper!=null)
			{
				if(bar.fillAmount>=1.0f && !isHyper)
				{
					// Once true, isHyper is not cleared by this setter.
					isHyper = hyperModeEnabled;
				}

				hyper.gameObject.SetActive(bar.fillAmount>=1.0f && hyperModeEnabled);
			}
		}
	}


	// Use this for initialization
	void Start () {
        if (Singleton == null)
        {
            Singleton = this;
        }
	}
	
	// Update is called once per frame
	void Update () {
		if(hyperModeEnabled && hyper != null && hyper.gameObject.activeInHierarchy)
		{
			// Alpha rises at fadeinTime per second and falls at fadeoutTime per second, reversing
			// at 1 and 0; at 0.6, a fade-out takes about 1.7 seconds.
			if(up)
			{
				hyper.alpha+=Time.deltaTime*fadeinTime;
				if(hyper.alpha >=1.0f)
				{
					up = !up;
				}
			}
			else
			{
				hyper.alpha-=Time.deltaTime*fadeoutTime;
				if(hyper.alpha <=0.0f)
				{
					up = !up;
				}
			}
		}

	}
}
