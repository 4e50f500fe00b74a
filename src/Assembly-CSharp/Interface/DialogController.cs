/*
 * Activates the content whose ID matches and deactivates all others; an empty ID changes nothing.
 */
using System;
using UnityEngine;

[Serializable]
public class DialogContentController
{
	public DialogContent[] contents;

	public void showContentById(string content_ID)
	{
		if (!(content_ID == string.Empty))
		{
			for (int i = 0; i < contents.Length; i++)
			{
				contents[i].show(contents[i].ID == content_ID);
			}
		}
	}
}
