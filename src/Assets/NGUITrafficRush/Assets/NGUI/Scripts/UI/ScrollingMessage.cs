/*
 * Runs a scrolling ticker on a clipped NGUI panel using the given label plus a clone made in
 * Awake, so two copies of the text follow each other in a loop. UpdateMessage must run first: it
 * copies text and color to both labels, measures them and places them. StartScroll then lets
 * Update apply the starting delay and the StopIf rule each frame, while Scroll moves both labels
 * and wraps whichever passes the left clip edge. StopScroll clears the counters and tells the
 * pager to disappear.
 */
using System;
using UnityEngine;

public class ScrollingMessage : MonoBehaviour
{
	/// <summary>
	/// Never scrolls until StopScroll is called; TimeOut ends duration seconds after startingDelay;
	/// Repeated ends once the wraps counted in Scroll exceed repeatCount.
	/// </summary>
	public enum StopIf
	{
		Never,
		TimeOut,
		Repeated
	}

	public PagerUI pager;
	public UILabel messageLabel;
	private UILabel additionalLabel;
	public string message;
	public Color color;
	public float speed;
	public float startingDelay;
	public float delayBetweenRepeats;
	public ScrollingMessage.StopIf stopIf;
	public float duration;
	public int repeatCount;
	public float distance;
	public bool scrollOnlyIfLong;
	
	private bool isScrolling;
	private float pixelWidth;
	private float pagerScreenWidth;
	private float targetOffsetX;
	
	private float timeSpent;
	private float delayLeft;
	private int repeatedCount;
	
	private float startingPositionX;
	private bool delayed = true;
	
	private void Awake ()
	{
		if (this.additionalLabel == null)
		{
			this.additionalLabel = (UnityEngine.Object.Instantiate (this.messageLabel) as UILabel);
			this.additionalLabel.transform.parent = base.transform;
			this.additionalLabel.transform.localScale = this.messageLabel.transform.localScale;
			this.additionalLabel.transform.localPosition = this.messageLabel.transform.localPosition;
			this.additionalLabel.gameObject.SetActive(false);
		}
	}
	
	public void UpdateMessage()
	{
		this.messageLabel.gameObject.SetActive(true);
		this.messageLabel.text = message;
		this.additionalLabel.text = message;
		this.messageLabel.color = color;
		this.additionalLabel.color = color;
		this.pixelWidth = this.messageLabel.relativeSize.x * this.messageLabel.transform.localScale.x;
		this.pagerScreenWidth = this.messageLabel.panel.clipRange.z;
		Vector3 localPosition = this.messageLabel.transform.localPosition;
		// Example: a text width of 300 and a clip width of 800 give 300 - 400 + 80 = -20.
		this.startingPositionX = this.pixelWidth - this.pagerScreenWidth / 2f + this.pagerScreenWidth * 0.1f;
		localPosition.x = this.startingPositionX;
		this.messageLabel.transform.localPosition = localPosition;
		// Spacing between the copies is the text width plus distance, but at least half the clip
		// width. With width 300, distance 50 and clip 800, the 350 is raised to 400, so the clone
		// starts at -20 + 400 = 380.
		this.targetOffsetX = this.pixelWidth + this.distance;
		if (this.targetOffsetX < this.pagerScreenWidth / 2f)
		{
			this.targetOffsetX = this.pagerScreenWidth / 2f;
		}

		// Under Repeated with a repeatCount of 0 or less the clone stays hidden and only the main
		// label scrolls; every other mode shows both labels.
		if (this.stopIf == ScrollingMessage.StopIf.Repeated)
		{
			if (this.repeatCount > 0)
			{
				this.additionalLabel.gameObject.SetActive(true);
			}
		}
		else
		{
			this.additionalLabel.gameObject.SetActive(true);
		}
		localPosition.x += this.targetOffsetX;
		this.additionalLabel.transform.localPosition = localPosition;
	}
	
	public void StartScroll()
	{
		this.isScrolling = true;
	}
	
	/// <summary>
	/// Only the timer and wrap counter are reset. Label positions, delayLeft and delayed stay as
	/// they are, so call UpdateMessage again before the next StartScroll to put the labels back.
	/// </summary>
	public void StopScroll()
	{
		this.isScrolling = false;
		this.timeSpent = 0f;
		this.repeatedCount = 0;
		this.pager.Disappear();
	}
	
	private void Update()
	{
		if (!Application.isPlaying || !base.gameObject.activeInHierarchy)
		{
			return;
		}
		if(this.isScrolling)
		{
			if (this.timeSpent >= this.startingDelay)
			{
				if(this.stopIf == ScrollingMessage.StopIf.TimeOut)
				{
					if (this.timeSpent < this.duration + this.startingDelay)
					{
						// With scrollOnlyIfLong, text no wider than 90% of the clip width stays
						// still while the timeout keeps counting; under Repeated, such short text
						// ends the scroll at once.
						if (!this.scrollOnlyIfLong)
						{
							this.Scroll();
						}
						else if (this.pixelWidth > this.pagerScreenWidth * 0.9f)
						{
							this.Scroll();
						}
						this.timeSpent += Time.deltaTime;
						return;
					}
					this.StopScroll();
					return;
				}
				else if (this.stopIf == ScrollingMessage.StopIf.Repeated)
				{
					// Scrolling continues while the wrap count is at most repeatCount. For
					// example, repeatCount 2 keeps going through two wraps and stops on the frame
					// after the third.
					if (this.repeatedCount <= this.repeatCount)
					{
						if (!this.scrollOnlyIfLong)
						{
							this.Scroll();
						}
						else if (this.pixelWidth > this.pagerScreenWidth * 0.9f)
						{
							this.Scroll();
						}
						else
						{
							this.StopScroll();
						}
					}
					else
					{
						this.StopScroll();
					}
				}
				if (this.stopIf == ScrollingMessage.StopIf.Never)
				{
					this.Scroll();
					return;
				}
			}
			else
			{
				this.timeSpent += Time.deltaTime;
			}
		}
	}
	
	private void Scroll()
	{
		// While delayLeft is positive the labels hold still and the pause counts down. Otherwise
		// both labels move left by speed × deltaTime, e.g. 100 units/s at 0.02 s is 2 units.
		if (this.delayLeft <= 0f)
		{
			float num = this.speed * Time.deltaTime;
			Vector3 localPosition = this.messageLabel.transform.localPosition;
			localPosition.x -= num;
			this.messageLabel.transform.localPosition = localPosition;
			localPosition = this.additionalLabel.transform.localPosition;
			localPosition.x -= num;
			this.additionalLabel.transform.localPosition = localPosition;

			// After a wrap, the first time either label comes within one unit of
			// startingPositionX, a pause of delayBetweenRepeats begins; delayed blocks a second
			// pause until the next wrap.
			if (this.delayBetweenRepeats != 0f && !delayed)
			{
				if (this.messageLabel.transform.localPosition.x <= startingPositionX + 1f && this.messageLabel.transform.localPosition.x >= startingPositionX - 1f || this.additionalLabel.transform.localPosition.x <= startingPositionX + 1f && this.additionalLabel.transform.localPosition.x >= startingPositionX - 1f)
				{				
					this.delayLeft = this.delayBetweenRepeats;
					delayed = true;
				}
			}

			// A label past the left clip edge jumps forward by twice the spacing, landing behind
			// the other copy. With clip 800 and spacing 400, a label at -400 moves to 400.
			if (this.messageLabel.transform.localPosition.x <= -this.pagerScreenWidth / 2f)
			{
				localPosition = this.messageLabel.transform.localPosition;
				localPosition.x += this.targetOffsetX * 2f;
				this.messageLabel.transform.localPosition = localPosition;
				if (this.stopIf == ScrollingMessage.StopIf.Repeated)
				{
					this.repeatedCount++;
					if (this.repeatCount == this.repeatedCount)
					{
						this.messageLabel.gameObject.SetActive(false);
					}
				}

				delayed = false;
			}
			if (this.additionalLabel.transform.localPosition.x <= -this.pagerScreenWidth / 2f)
			{
				localPosition = this.additionalLabel.transform.localPosition;
				localPosition.x += this.targetOffsetX * 2f;
				this.additionalLabel.transform.localPosition = localPosition;
				if (this.stopIf == ScrollingMessage.StopIf.Repeated)
				{
					this.repeatedCount++;
					if (this.repeatCount == this.repeatedCount)
					{
						this.additionalLabel.gameObject.SetActive(false);
					}
				}

				delayed = false;
			}
		}
		else
		{
			this.delayLeft -= Time.deltaTime;
		}
	}
}
