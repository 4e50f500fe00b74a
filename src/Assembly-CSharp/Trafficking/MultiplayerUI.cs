using UnityEngine;

/// <summary>
/// The objective panel of a multiplayer deal: what to do ("Pickup") and how many; ObjectiveWin tells whether
/// the player, not a rival, holds the objective when the last pickup is taken.
/// </summary>
public class MultiplayerUI : MonoBehaviour
{
	public static MultiplayerUI Singleton { get; private set; }

	public UILabel objectiveLabel;
	public string objectiveFormat = "{0} x{1}";

	private int objectiveMax;
	private string objectiveType = string.Empty;

	public bool ObjectiveWin = true;

	public int ObjectiveMax
	{
		get { return objectiveMax; }
		set { objectiveMax = value; refreshUI(); }
	}

	public string ObjectiveType
	{
		get { return objectiveType; }
		set { objectiveType = value ?? string.Empty; refreshUI(); }
	}

	void Awake()
	{
		Singleton = this;
		refreshUI();
	}

	public void resetObjective()
	{
		objectiveMax = 0;
		objectiveType = string.Empty;
		ObjectiveWin = true;
		refreshUI();
	}

	void refreshUI()
	{
		if (objectiveLabel == null) return;
		bool active = objectiveType != string.Empty;
		objectiveLabel.text = active ? string.Format(objectiveFormat, objectiveType, objectiveMax) : string.Empty;
		NGUITools.SetActive(objectiveLabel.gameObject, active);
	}
}
