/*
 * Shows a message text and passes the retry click to listeners wired in the inspector. Visibility
 * is read and set through the GameObject's active flag.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ConnectionErrorDialog : MonoBehaviour 
{
	public Text txtDescription;

	public UnityEvent OnClickRetry;

	public void setText(string _text)
	{
		txtDescription.text = _text;
	}

	public void OnRetry()
	{
		this.OnClickRetry.Invoke();
	}

	public bool isActive
	{
		get
		{
			return this.gameObject.activeSelf;
		}

		set
		{
			this.gameObject.SetActive(value);
		}
	}
}
