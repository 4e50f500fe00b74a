/*
 * Serializable holder for flag and insignia transforms, both hidden from the Inspector, plus three
 * private display flags.
 */
using System;

using UnityEngine;

[Serializable]
public class Clan
{
	[HideInInspector]
	public Transform flag;
	[HideInInspector]
	public Transform insignia;

	private bool showClan;
	private bool showFlagPosition;
	private bool showFlagInsignia;

	public void drawEditLayout()
	{
	}
}
