using UnityEngine;

/// <summary>A button that shows its dialog when clicked.</summary>
public class UIShowDialogButton : MonoBehaviour
{
	public UIShowDialogEvent dialog = new UIShowDialogEvent();

	void OnClick()
	{
		Events.instance.Raise(dialog);
	}
}
