using UnityEngine;

public class ShowMainMenuButton : MonoBehaviour 
{
	public GameObject button;

	void OnEnable()
	{
#if DEBUG_UNLOCK_ALL_LEVELS
        foreach (var level in UILevelCompleted.Levels)
        {
            UILevelCompleted.CompletLevel(level);
            Debug.Log(level);
		}
#endif

        foreach (var level in UILevelCompleted.Levels)
        {
            if (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt(string.Format("{0}_Completed", level)) == 0)
		    {
			    NGUITools.SetActive(button, false);
			    return;
		    }
		}
        NGUITools.SetActive(button, true);
	}
}
