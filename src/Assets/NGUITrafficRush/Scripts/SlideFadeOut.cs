/*
 * Clicking this object sets StartDeviceHoldingTut.fadeInUI to false.
 */
using UnityEngine;

public class SlideFadeOut : MonoBehaviour 
{
	void OnClick()
	{
		StartDeviceHoldingTut.fadeInUI = false;
	}
}
