/*
 * On click hides, shows or toggles an NGUI panel by setting its alpha to 0 or 1.
 */
using UnityEngine;

public class UIAlphaVisibilityToggle : MonoBehaviour
{
	public enum Actions
	{
		Hide,
		Show,
		Toggle
	}

	public UIPanel panel;

	public Actions action = Actions.Toggle;

	public void OnClick()
	{
		switch (action)
		{
		case Actions.Toggle:
			// Any nonzero alpha counts as visible, so 0.5 toggles to 0.
			panel.alpha = ((panel.alpha != 0f) ? 0 : 1);
			break;
		case Actions.Hide:
			panel.alpha = 0f;
			break;
		case Actions.Show:
			panel.alpha = 1f;
			break;
		}
	}
}
