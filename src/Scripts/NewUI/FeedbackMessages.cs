/*
 * Shows timed text labels under a parent object. In Replace mode, each DisplayMessage reuses the
 * first message slot and its label and restarts its timer. Update counts each timer down and
 * destroys a message's label once its time runs out; the next call then creates a fresh slot and
 * label.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FeedbackMessages : MonoBehaviour 
{
	[Serializable]
	public class FeedbackMessage
	{
		/// <summary>
		/// Seconds left before Update destroys this message; a value of 0 goes on the first Update.
		/// </summary>
		public float timeLeft;

		UIFont font;
		String message;
		float fontSize;
		Color color;
		
		UILabel label;

		public void ShowMessage (string _message, float _timeLeft, float _fontSize, GameObject _parent, Color _color, UIFont _font)
		{
			message = _message;
			this.timeLeft = _timeLeft;
			this.fontSize = _fontSize;
			this.color = _color;
			this.font = _font;

			if (this.label == null)
			{
				// The label is created once per slot and reused by later calls, until
				// DestroyItself removes it.
				this.label = NGUITools.AddWidget<UILabel> (_parent);
			}

			UpdateLabel ();
		}

		public void DestroyItself ()
		{
			Destroy (label.gameObject);
		}

		void UpdateLabel ()
		{
			this.label.text = message;
			this.label.font = font;
			this.label.color = color;
			// The font size is applied as the label's scale, not as a font setting.
			this.label.transform.localScale = new Vector3 (fontSize, fontSize, 1);
		}
	}

	public enum Type
	{
		Replace
	}
	public Type type;
	public UIFont font;
	public Color defaultColor;
	public List <FeedbackMessage> messages = new List <FeedbackMessage> ();

	

	public GameObject parent;

	public virtual void DisplayMessage (string message, float size, float duration, Color color)
	{
		if (this.type == Type.Replace)
		{
			if (messages.Count == 0)
			{
				FeedbackMessage _message = new FeedbackMessage ();
				messages.Add (_message);
			}

			messages [0].ShowMessage (message, duration, size, this.parent, color, font);
		}
	}

	void Update ()
	{
		if (Application.isPlaying)
		{
			// Timers pause while the object is inactive, so messages resume counting when it is
			// shown again.
			if (!gameObject.activeInHierarchy)
			{
				return;
			}

			if (messages.Count == 0)
			{
				return;
			}

			for (int i = 0; i < messages.Count; i++)
			{
				messages [i].timeLeft -= Time.deltaTime;

				if (messages [i].timeLeft < 0)
				{
					messages [i].DestroyItself ();
					messages.RemoveAt (i);
					// Steps back after a removal so the item that slid into this index is not
					// skipped.
					i--;
				}
			}
		}
	}
}
