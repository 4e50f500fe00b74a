/*
 * Shows or hides the stars-needed badge and sets its label text.
 */
using UnityEngine;

public class MGMapMarkerStarsToUnlock : MonoBehaviour
{
	public UILabel lb_stars;

	public void setActive(bool _value)
	{
		gameObject.SetActive(_value);
	}

	public void setValue(string _text)
	{
		lb_stars.text = _text;
	}
}
