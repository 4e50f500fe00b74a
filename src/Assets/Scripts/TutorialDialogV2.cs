using System;
using UnityEngine;

/// <summary>
/// The tutorial's speech bubble. It shows one Dialog at a time (its text, one of its arrows, the modal mask)
/// and is enabled while that dialog is up; the dialog ends with a tap on the bubble, or, when it has a target
/// button, when that step completes. The tutorial managers wait for it to be disabled again.
/// </summary>
public class TutorialDialogV2 : MonoBehaviour
{
	public static TutorialDialogV2 Singleton { get; private set; }

	public GameObject content;
	public UILabel label;
	public GameObject[] arrows = new GameObject[0];
	public GameObject modalMask;
	public UIWidget maskWidget;
	public UIWidget[] widgets = new UIWidget[0];
	public BoxCollider[] colliders = new BoxCollider[0];

	[Serializable]
	public class TargetButton
	{
		public TutorialUiStep button;
	}

	[Serializable]
	public class Dialog
	{
		public string text;
		public int arrow = -1;
		public bool modal = true;
		public TargetButton targetButton = new TargetButton();
		private bool applied;

		/// <summary>Shows the dialog once; called every frame by the managers until the dialog is done.</summary>
		public void applay()
		{
			if (applied || Singleton == null) return;
			applied = true;
			Singleton.Show(this);
		}

		public void hide()
		{
			applied = true;
			if (Singleton != null && Singleton.current == this) Singleton.Close();
		}

		public void reset()
		{
			applied = false;
		}
	}

	private Dialog current;
	private int[] baseDepths;
	private int baseMaskDepth;
	private float[] baseColliderZ;

	void Awake()
	{
		Singleton = this;
		Remember();
		ShowParts(null);
		enabled = false;
	}

	/// <summary>Keeps the depths and collider positions the scene set, to offset from and reset to.</summary>
	void Remember()
	{
		baseDepths = Array.ConvertAll(widgets, w => w != null ? w.depth : 0);
		baseMaskDepth = maskWidget != null ? maskWidget.depth : 0;
		baseColliderZ = Array.ConvertAll(colliders, c => c != null ? c.center.z : 0f);
	}

	void OnDestroy()
	{
		if (Singleton == this) Singleton = null;
	}

	void Show(Dialog dialog)
	{
		if (current != null) Close();
		current = dialog;
		enabled = true;
		ShowParts(dialog);
		if (label != null) label.text = dialog.text;
		if (dialog.targetButton.button != null) dialog.targetButton.button.enabled = true;
	}

	void Close()
	{
		Dialog done = current;
		current = null;
		enabled = false;
		ShowParts(null);
		if (done.targetButton.button != null) done.targetButton.button.enabled = false;
		Events.instance.Raise(new TutorialStepCompletedEvent());
	}

	void ShowParts(Dialog dialog)
	{
		if (content != null) content.SetActive(dialog != null);
		if (modalMask != null) modalMask.SetActive(dialog != null && dialog.modal);
		for (int i = 0; i < arrows.Length; i++)
			if (arrows[i] != null) arrows[i].SetActive(dialog != null && dialog.arrow == i);
	}

	public void StepCompleted(TutorialUiStep step)
	{
		if (current != null && current.targetButton.button == step) Close();
	}

	/// <summary>A tap on the bubble ends a dialog that waits on no button.</summary>
	void OnClick()
	{
		if (current != null && current.targetButton.button == null) Close();
	}

	public void SetDepthOffsett(int offset)
	{
		if (baseDepths.Length != widgets.Length) Remember();
		for (int i = 0; i < widgets.Length; i++)
			if (widgets[i] != null) widgets[i].depth = baseDepths[i] + offset;
	}

	public void SetMaskDepth(int depth)
	{
		if (maskWidget != null) maskWidget.depth = depth;
	}

	public void SetCollidersOffset(int offset)
	{
		if (baseColliderZ.Length != colliders.Length) Remember();
		for (int i = 0; i < colliders.Length; i++)
		{
			if (colliders[i] == null) continue;
			Vector3 c = colliders[i].center;
			c.z = baseColliderZ[i] + offset;
			colliders[i].center = c;
		}
	}

	public void ResetDepth()
	{
		SetDepthOffsett(0);
		SetMaskDepth(baseMaskDepth);
		SetCollidersOffset(0);
	}
}
