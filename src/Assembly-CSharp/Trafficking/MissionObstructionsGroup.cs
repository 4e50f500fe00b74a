/*
 * Serializable set of GameObjects that show and hide switch on or off together, in array order.
 */
using UnityEngine;

[System.Serializable]
public class MissionObstructionsGroup
{
	public GameObject[] obstructions;
	
	public MissionObstructionsGroup()
	{
	}
	
	public void show()
	{
		foreach (GameObject gb in obstructions)
		{
			gb.SetActive(true);
		}
	}
	
	public void hide()
	{
		foreach (GameObject gb in obstructions)
		{
			gb.SetActive(false);
		}
	}
}
