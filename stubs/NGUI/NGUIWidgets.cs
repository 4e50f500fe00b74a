// Stand-in for NGUI (Tasharen Entertainment's UI library, 2.x API as the game's scripts use it):
// widgets, panels, atlas and font holders, UIRoot and UIAnchor. They keep what the scripts set and read back.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>Base of every NGUI widget: colour, alpha, depth; its size is its transform's scale times relativeSize.</summary>
public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;
	public int depth;

	public float alpha
	{
		get { return color.a; }
		set { Color c = color; c.a = Mathf.Clamp01(value); color = c; }
	}

	/// <summary>Size of the widget in its own units (scaled by the transform): 1x1 unless the content says otherwise.</summary>
	public virtual Vector2 relativeSize { get { return Vector2.one; } }

	/// <summary>The panel that draws this widget (the nearest UIPanel up the hierarchy).</summary>
	public UIPanel panel { get { return NGUITools.FindInParents<UIPanel>(gameObject); } }
}

public class UILabel : UIWidget
{
	string mText = "";
	public UIFont font;

	public string text
	{
		get { return mText; }
		set { mText = value ?? ""; }
	}

	/// <summary>Printed size in font units: no glyph data here, so each character is half a line high wide.</summary>
	public override Vector2 relativeSize
	{
		get
		{
			string[] lines = Regex.Replace(mText, @"\[([0-9a-fA-F]{6}|-)\]", "").Split('\n');
			int longest = 0;
			foreach (string l in lines) longest = Mathf.Max(longest, l.Length);
			return new Vector2(longest * 0.5f, lines.Length);
		}
	}
}

public class UISprite : UIWidget
{
	public UIAtlas atlas;
	public string spriteName;
	float mFill = 1f;

	public float fillAmount
	{
		get { return mFill; }
		set { mFill = Mathf.Clamp01(value); }
	}
}

public class UITexture : UIWidget
{
	public Texture mainTexture;
}

/// <summary>One sprite of an atlas, found by its name.</summary>
[System.Serializable]
public class UISpriteData
{
	public string name;
}

public class UIAtlas : MonoBehaviour
{
	public List<UISpriteData> spriteList = new List<UISpriteData>();

	public UISpriteData GetSprite(string name)
	{
		if (string.IsNullOrEmpty(name)) return null;
		foreach (UISpriteData s in spriteList)
			if (s != null && s.name == name) return s;
		return null;
	}
}

public class UIFont : MonoBehaviour
{
}

/// <summary>Draws the widgets below it; keeps its alpha and its clip rectangle (centre x, y, size z, w in local units).</summary>
public class UIPanel : MonoBehaviour
{
	float mAlpha = 1f;
	public Vector4 clipRange = Vector4.zero;

	public float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}

	/// <summary>True when a world position falls inside the clip rectangle (always, when the panel does not clip).</summary>
	public bool IsVisible(Vector3 worldPos)
	{
		if (clipRange.z <= 0f || clipRange.w <= 0f) return true;
		Vector3 p = transform.InverseTransformPoint(worldPos);
		return Mathf.Abs(p.x - clipRange.x) <= clipRange.z * 0.5f && Mathf.Abs(p.y - clipRange.y) <= clipRange.w * 0.5f;
	}
}

/// <summary>Root of a UI: the UI is laid out for manualHeight pixels, whatever the screen height.</summary>
public class UIRoot : MonoBehaviour
{
	public int manualHeight = 720;

	/// <summary>Pixels of the UI per pixel of a screen of the given height.</summary>
	public float GetPixelSizeAdjustment(int height)
	{
		if (manualHeight <= 0 || height <= 0) return 1f;
		return (float)manualHeight / height;
	}

	public static float GetPixelSizeAdjustment(GameObject go)
	{
		UIRoot root = go != null ? NGUITools.FindInParents<UIRoot>(go) : null;
		return root != null ? root.GetPixelSizeAdjustment(Screen.height) : 1f;
	}
}

public class UIAnchor : MonoBehaviour
{
	public Camera uiCamera;
}
