using UnityEngine;

/// <summary>
/// A UI element a tutorial dialog points at (its TargetButton). It is enabled while the dialog waits on it;
/// completing it ends that dialog.
/// </summary>
public class TutorialUiStep : MonoBehaviour
{
	public virtual void CompleteAction()
	{
		enabled = false;
		if (TutorialDialogV2.Singleton != null)
			TutorialDialogV2.Singleton.StepCompleted(this);
	}
}
