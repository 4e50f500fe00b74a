/*
 * Exposes one rank marker's visibility and its filled state as booleans that switch its own object
 * and its foreground sprite on and off.
 */
using UnityEngine;

public class PVPSeasonRankUIPoint : MonoBehaviour 
{
	public UISprite	spFG;
	public UISprite	spBG;

	public bool isActive
	{
		get{return gameObject.activeSelf;}
		set{gameObject.SetActive(value);}
	}	

	public bool isFilled
	{
		get{return spFG.gameObject.activeSelf;}
		set{spFG.gameObject.SetActive(value);}
	}	
}
