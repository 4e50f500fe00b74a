// Stand-in for NGUI (2.x API as the game's scripts use it): grid layout, draggable (scrolling) panel,
// the spring that moves a panel to a position, and centring a grid's child in its panel.
using System.Collections.Generic;
using UnityEngine;

/// <summary>Lays its children out in cells of cellWidth x cellHeight, maxPerLine to a line (0 = one line).</summary>
public class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal, Vertical }

	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool sorted;
	public bool hideInactive = true;
	public bool repositionNow;

	void Start() { Reposition(); }

	void Update()
	{
		if (repositionNow) { repositionNow = false; Reposition(); }
	}

	public void Reposition()
	{
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < transform.childCount; ++i)
		{
			Transform t = transform.GetChild(i);
			if (t != null && (!hideInactive || t.gameObject.activeInHierarchy)) list.Add(t);
		}
		if (sorted) list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));

		int x = 0, y = 0;
		foreach (Transform t in list)
		{
			float z = t.localPosition.z;
			t.localPosition = arrangement == Arrangement.Horizontal
				? new Vector3(cellWidth * x, -cellHeight * y, z)
				: new Vector3(cellWidth * y, -cellHeight * x, z);
			if (++x >= maxPerLine && maxPerLine > 0) { x = 0; ++y; }
		}

		UIDraggablePanel drag = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
		if (drag != null) drag.UpdateScrollbars(true);
		UICenterOnChild center = GetComponent<UICenterOnChild>();
		if (center != null && center.enabled) center.Recenter();
	}
}

/// <summary>A panel whose content is dragged: moving it moves the panel and shifts its clip rectangle the other way.</summary>
public class UIDraggablePanel : MonoBehaviour
{
	public delegate void OnDragFinished();

	public OnDragFinished onDragFinished;
	Bounds mBounds;

	/// <summary>Bounds of the content in the panel's space, as of the last UpdateScrollbars(true).</summary>
	public Bounds bounds { get { return mBounds; } }

	public void UpdateScrollbars(bool recalculateBounds)
	{
		if (recalculateBounds) mBounds = NGUIMath.CalculateRelativeWidgetBounds(transform, transform);
	}

	/// <summary>Drags the content by the given local offset.</summary>
	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
		UIPanel panel = GetComponent<UIPanel>();
		if (panel != null)
		{
			Vector4 cr = panel.clipRange;
			cr.x -= relative.x;
			cr.y -= relative.y;
			panel.clipRange = cr;
		}
	}

	/// <summary>Touch down or up on the content; letting go ends the drag.</summary>
	public void Press(bool pressed)
	{
		if (!pressed && enabled && onDragFinished != null) onDragFinished();
	}
}

/// <summary>Moves its panel's local position to target by a spring, then turns itself off and calls onFinished.</summary>
public class SpringPanel : MonoBehaviour
{
	public delegate void OnFinished();

	public Vector3 target = Vector3.zero;
	public float strength = 10f;
	/// <summary>Arrive on the next frame instead of springing there.</summary>
	public bool rapidlyUpdate;
	public OnFinished onFinished;

	void Update()
	{
		Vector3 before = transform.localPosition;
		Vector3 after = rapidlyUpdate ? target : NGUIMath.SpringLerp(before, target, strength, Time.deltaTime);
		bool done = (after - target).magnitude < 0.001f;
		if (done) after = target;
		Move(after - before);
		if (done)
		{
			enabled = false;
			if (onFinished != null) onFinished();
		}
	}

	void Move(Vector3 offset)
	{
		UIDraggablePanel drag = GetComponent<UIDraggablePanel>();
		if (drag != null) { drag.MoveRelative(offset); return; }
		transform.localPosition += offset;
		UIPanel panel = GetComponent<UIPanel>();
		if (panel != null)
		{
			Vector4 cr = panel.clipRange;
			cr.x -= offset.x;
			cr.y -= offset.y;
			panel.clipRange = cr;
		}
	}

	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = go.GetComponent<SpringPanel>();
		if (sp == null) sp = go.AddComponent<SpringPanel>();
		sp.target = pos;
		sp.strength = strength;
		sp.onFinished = null;
		sp.enabled = true;
		return sp;
	}
}

/// <summary>On a grid: springs the dragged panel so that the child nearest the panel's centre sits at its centre.</summary>
public class UICenterOnChild : MonoBehaviour
{
	public float springStrength = 8f;
	public SpringPanel.OnFinished onFinished;
	GameObject mCenteredObject;
	UIDraggablePanel mDrag;

	public GameObject centeredObject { get { return mCenteredObject; } }

	void OnEnable() { Recenter(); }

	void OnDragFinished() { if (enabled) Recenter(); }

	public void Recenter()
	{
		if (mDrag == null)
		{
			mDrag = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
			if (mDrag != null) mDrag.onDragFinished += OnDragFinished;
		}
		Transform panelTrans = mDrag != null ? mDrag.transform : (transform.parent != null ? transform.parent : transform);
		UIPanel panel = panelTrans.GetComponent<UIPanel>();
		Vector3 center = panelTrans.TransformPoint(panel != null ? new Vector3(panel.clipRange.x, panel.clipRange.y, 0f) : Vector3.zero);

		Transform closest = null;
		float min = float.MaxValue;
		for (int i = 0; i < transform.childCount; ++i)
		{
			Transform t = transform.GetChild(i);
			if (!t.gameObject.activeInHierarchy) continue;
			float d = Vector3.SqrMagnitude(t.position - center);
			if (d < min) { min = d; closest = t; }
		}
		if (closest == null) return;
		mCenteredObject = closest.gameObject;

		// The view stays where it is in the world (the clip rectangle moves against the panel), so compare in the panel's parent space.
		Transform parent = panelTrans.parent;
		Vector3 offset = parent != null ? parent.InverseTransformPoint(closest.position) - parent.InverseTransformPoint(center) : closest.position - center;
		offset.z = 0f;
		SpringPanel.Begin(panelTrans.gameObject, panelTrans.localPosition - offset, springStrength).onFinished = onFinished;
	}
}
