/*
 * Sets LevelManager.CurrentLevelData to the inspector-assigned selectedLevelData, but only when no
 * current level exists yet.
 */
using UnityEngine;

public class LevelTestManager : MonoBehaviour 
{
	public LevelData selectedLevelData;

	public string filterText = string.Empty;

	void Awake()
	{
		if(LevelManager.CurrentLevelData == null)
			LevelManager.CurrentLevelData = selectedLevelData;
	}



}
