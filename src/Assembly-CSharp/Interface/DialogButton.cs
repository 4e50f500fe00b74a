/*
 * Inspector data for an extra dialog button, with its object and label.
 */
using System;
using UnityEngine;

[Serializable]
public class DialogButton
{
	public string name = "[Button Name]";

	public string goToPage = string.Empty;

	public GameObject button;

	public UILabel label;
}
