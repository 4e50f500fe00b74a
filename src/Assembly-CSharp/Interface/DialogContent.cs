/*
 * Named content object that show turns on or off, ignoring null.
 */
using System;
using UnityEngine;

[Serializable]
public class DialogContent
{
	public string ID;

	public GameObject content;

	public void show(bool value)
	{
		if (content != null)
		{
			content.SetActive(value);
		}
	}
}
