// Stand-in for NGUI (2.x API as the game's scripts use it): NGUITools (object helpers) and NGUIMath (widget
// bounds and spring motion).
using UnityEngine;

public static class NGUITools
{
	public static void SetActive(GameObject go, bool state)
	{
		if (go != null) go.SetActive(state);
	}

	public static bool GetActive(GameObject go)
	{
		return go != null && go.activeInHierarchy;
	}

	/// <summary>Destroys at the end of the frame; a GameObject leaves its parent at once.</summary>
	public static void Destroy(Object obj)
	{
		if (obj == null) return;
		GameObject go = obj as GameObject;
		if (go != null) go.transform.parent = null;
		Object.Destroy(obj);
	}

	public static void DestroyImmediate(Object obj)
	{
		if (obj == null) return;
		GameObject go = obj as GameObject;
		if (go != null) go.transform.parent = null;
		Object.DestroyImmediate(obj);
	}

	/// <summary>Instantiates the prefab under the parent at its origin, unrotated, unit scale, on the parent's layer.</summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = (GameObject)Object.Instantiate(prefab);
		if (go != null && parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	/// <summary>Adds a child holding a new widget of type T, drawn above the parent's other widgets.</summary>
	public static T AddWidget<T>(GameObject go) where T : UIWidget
	{
		int depth = -1;
		foreach (UIWidget w in go.GetComponentsInChildren<UIWidget>(true)) depth = Mathf.Max(depth, w.depth);
		GameObject child = new GameObject(typeof(T).Name);
		child.layer = go.layer;
		Transform t = child.transform;
		t.parent = go.transform;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		T widget = child.AddComponent<T>();
		widget.depth = depth + 1;
		return widget;
	}

	/// <summary>Fits a box collider (added if missing) to the widgets of the object.</summary>
	public static BoxCollider AddWidgetCollider(GameObject go)
	{
		if (go == null) return null;
		BoxCollider box = go.GetComponent<BoxCollider>();
		if (box == null) box = go.AddComponent<BoxCollider>();
		Bounds b = NGUIMath.CalculateRelativeWidgetBounds(go.transform, go.transform);
		box.center = b.center;
		box.size = new Vector3(b.size.x, b.size.y, 0f);
		return box;
	}

	public static T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null) return null;
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			T comp = t.GetComponent<T>();
			if (comp != null) return comp;
		}
		return null;
	}

	/// <summary>The first camera that draws the given layer.</summary>
	public static Camera FindCameraForLayer(int layer)
	{
		int mask = 1 << layer;
		foreach (Camera cam in Object.FindObjectsOfType<Camera>())
			if ((cam.cullingMask & mask) != 0) return cam;
		return null;
	}
}

public static class NGUIMath
{
	/// <summary>Bounds of the active widgets under 'content', in the local space of 'relativeTo'. A widget spans
	/// relativeSize around its pivot (its centre), scaled by its transform.</summary>
	public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content)
	{
		bool any = false;
		Bounds b = new Bounds(Vector3.zero, Vector3.zero);
		foreach (UIWidget w in content.GetComponentsInChildren<UIWidget>())
		{
			Vector2 s = w.relativeSize * 0.5f;
			for (int i = 0; i < 4; ++i)
			{
				Vector3 corner = new Vector3((i & 1) == 0 ? -s.x : s.x, (i & 2) == 0 ? -s.y : s.y, 0f);
				Vector3 p = w.transform.TransformPoint(corner);
				if (relativeTo != null) p = relativeTo.InverseTransformPoint(p);
				if (!any) { b = new Bounds(p, Vector3.zero); any = true; }
				else b.Encapsulate(p);
			}
		}
		return b;
	}

	public static Bounds CalculateRelativeWidgetBounds(Transform trans)
	{
		return CalculateRelativeWidgetBounds(trans, trans);
	}

	/// <summary>Bounds of the active widgets under 'trans', in world space.</summary>
	public static Bounds CalculateAbsoluteWidgetBounds(Transform trans)
	{
		return CalculateRelativeWidgetBounds(null, trans);
	}

	/// <summary>Fraction of the way a spring of the given strength covers in deltaTime.</summary>
	static float SpringFactor(float strength, float deltaTime)
	{
		return 1f - Mathf.Exp(-strength * Mathf.Max(0f, deltaTime));
	}

	public static float SpringLerp(float from, float to, float strength, float deltaTime)
	{
		return from + (to - from) * SpringFactor(strength, deltaTime);
	}

	public static Vector3 SpringLerp(Vector3 from, Vector3 to, float strength, float deltaTime)
	{
		return from + (to - from) * SpringFactor(strength, deltaTime);
	}

	/// <summary>Momentum is a distance per 1/60 s; it decays by the given strength per second. Returns the distance
	/// it carries over deltaTime and leaves the decayed momentum.</summary>
	public static Vector3 SpringDampen(ref Vector3 velocity, float strength, float deltaTime)
	{
		if (deltaTime <= 0f || strength <= 0f) return Vector3.zero;
		float decay = Mathf.Exp(-strength * deltaTime);
		Vector3 offset = velocity * (60f * (1f - decay) / strength);
		velocity *= decay;
		return offset;
	}
}
