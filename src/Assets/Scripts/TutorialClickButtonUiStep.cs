using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A tutorial step completed by clicking its button. While it is enabled (the dialog points at it) its widgets
/// are raised above the modal mask (depthOffset) and it is moved forward (zOffset) so that it takes the click.
/// </summary>
public class TutorialClickButtonUiStep : TutorialUiStep
{
	public enum Move { None, Position }

	[Serializable]
	public class TargetWidget
	{
		public UIWidget widget;
	}

	public List<TargetWidget> uiWidgets = new List<TargetWidget>();
	public Move move = Move.None;
	public float zOffset;
	public int depthOffset;
	public bool increaseDepth;
	public bool dontCompleteOnClick;

	private Vector3 appliedMove;
	private int appliedDepth;
	private bool raised;

	void OnEnable()
	{
		if (raised) return;
		raised = true;
		appliedMove = move == Move.Position ? new Vector3(0f, 0f, zOffset) : Vector3.zero;
		appliedDepth = increaseDepth ? depthOffset : 0;
		transform.localPosition += appliedMove;
		foreach (TargetWidget w in uiWidgets)
			if (w.widget != null) w.widget.depth += appliedDepth;
	}

	void OnDisable()
	{
		if (!raised) return;
		raised = false;
		transform.localPosition -= appliedMove;
		foreach (TargetWidget w in uiWidgets)
			if (w.widget != null) w.widget.depth -= appliedDepth;
	}

	void OnClick()
	{
		if (enabled && !dontCompleteOnClick)
			CompleteAction();
	}
}
