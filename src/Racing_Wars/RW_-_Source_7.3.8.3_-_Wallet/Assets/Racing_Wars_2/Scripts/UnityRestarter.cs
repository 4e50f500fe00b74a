using UnityEngine;

/// <summary>
/// Restarts the game: loads the first scene again.
/// </summary>
public class UnityRestarter : MonoBehaviour
{
	public void restart()
	{
		Application.LoadLevel(0);
	}
}
