// Stand-in for NGUI (2.x API as the game's scripts use it): UICamera and its touch state, the event listener,
// buttons, input field, popup list, IgnoreTimeScale. NGUI delivers OnPress/OnClick/OnSubmit/... by SendMessage
// to the touched object's scripts; UICamera.Click/Press/Notify do that for the start and the tests.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public enum ClickNotification { None, Always, BasedOnDelta }

	/// <summary>State of one touch (or the mouse) while NGUI delivers its events.</summary>
	public class MouseOrTouch
	{
		public Vector2 pos;
		public Vector2 delta;
		public Vector2 totalDelta;
		public GameObject pressed;
		public ClickNotification clickNotification = ClickNotification.Always;
	}

	static readonly List<UICamera> mList = new List<UICamera>();

	public static MouseOrTouch currentTouch;
	public static int currentTouchID = -1;
	public static Vector2 lastTouchPosition = Vector2.zero;
	public static GameObject hoveredObject;
	public static Camera currentCamera;
	public static RaycastHit lastHit;

	/// <summary>Camera of the first UICamera in the scene.</summary>
	public static Camera mainCamera
	{
		get
		{
			foreach (UICamera c in mList)
				if (c != null && c.GetComponent<Camera>() != null) return c.GetComponent<Camera>();
			return null;
		}
	}

	void Awake() { mList.Add(this); if (currentCamera == null) currentCamera = GetComponent<Camera>(); }
	void OnDestroy() { mList.Remove(this); }

	/// <summary>Casts a ray from every UI camera through a screen position.</summary>
	public static bool Raycast(Vector3 inPos, out RaycastHit hit)
	{
		foreach (UICamera c in mList)
		{
			Camera cam = c != null ? c.GetComponent<Camera>() : null;
			if (cam == null || !c.gameObject.activeInHierarchy) continue;
			if (Physics.Raycast(cam.ScreenPointToRay(inPos), out hit)) { lastHit = hit; return true; }
		}
		hit = new RaycastHit();
		return false;
	}

	/// <summary>Sends an NGUI event to the object's scripts, as NGUI does (nothing when the object is off).</summary>
	public static void Notify(GameObject go, string funcName, object obj)
	{
		if (go != null && go.activeInHierarchy) go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>True when the object can take a touch: it is on, and no button on it is disabled.</summary>
	static bool Touchable(GameObject go)
	{
		if (go == null || !go.activeInHierarchy) return false;
		foreach (UIButton b in go.GetComponents<UIButton>()) if (!b.isEnabled) return false;
		foreach (UIImageButton b in go.GetComponents<UIImageButton>()) if (!b.isEnabled) return false;
		return true;
	}

	/// <summary>Presses or releases the object as a touch would: OnPress(pressed). False if it takes no touch.</summary>
	public static bool Press(GameObject go, bool pressed)
	{
		if (!Touchable(go)) return false;
		if (currentTouch == null) currentTouch = new MouseOrTouch();
		currentTouch.pos = lastTouchPosition;
		currentTouch.pressed = pressed ? go : null;
		if (pressed) currentTouch.totalDelta = Vector2.zero;
		Notify(go, "OnPress", pressed);
		return true;
	}

	/// <summary>Taps the object: OnPress(true), OnPress(false), then OnClick. False if it takes no touch.</summary>
	public static bool Click(GameObject go)
	{
		if (!Press(go, true)) return false;
		Press(go, false);
		if (!Touchable(go)) return false;
		Notify(go, "OnClick", null);
		return true;
	}
}

/// <summary>Forwards the NGUI events of its object to delegates (UIEventListener.Get(go).onClick += ...).</summary>
public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);
	public delegate void BoolDelegate(GameObject go, bool state);

	public VoidDelegate onClick;
	public BoolDelegate onPress;

	void OnClick() { if (onClick != null) onClick(gameObject); }
	void OnPress(bool isPressed) { if (onPress != null) onPress(gameObject, isPressed); }

	public static UIEventListener Get(GameObject go)
	{
		UIEventListener listener = go.GetComponent<UIEventListener>();
		if (listener == null) listener = go.AddComponent<UIEventListener>();
		return listener;
	}
}

/// <summary>A button: tints its tweenTarget's widget (default, pressed, disabled) and takes touches only while enabled.</summary>
public class UIButton : MonoBehaviour
{
	public GameObject tweenTarget;
	public Color pressed = new Color(0.7f, 0.7f, 0.7f, 1f);
	public Color disabledColor = Color.grey;

	bool mInit;
	bool mEnabled = true;
	Color mColor = Color.white;

	void Init()
	{
		if (mInit) return;
		mInit = true;
		if (tweenTarget == null) tweenTarget = gameObject;
		UIWidget w = tweenTarget.GetComponent<UIWidget>();
		if (w != null) mColor = w.color;
	}

	void Start() { Init(); }

	public Color defaultColor
	{
		get { Init(); return mColor; }
		set { Init(); mColor = value; }
	}

	public bool isEnabled
	{
		get { return mEnabled; }
		set { mEnabled = value; SetColor(value ? defaultColor : disabledColor); }
	}

	void SetColor(Color c)
	{
		Init();
		UIWidget w = tweenTarget != null ? tweenTarget.GetComponent<UIWidget>() : null;
		if (w != null) w.color = c;
	}

	void OnPress(bool isPressed) { if (enabled && mEnabled) SetColor(isPressed ? pressed : defaultColor); }
}

/// <summary>A button that swaps its target sprite: normal, pressed, disabled.</summary>
public class UIImageButton : MonoBehaviour
{
	public UISprite target;
	public string normalSprite;
	public string pressedSprite;
	public string disabledSprite;

	bool mEnabled = true;

	public bool isEnabled
	{
		get { return mEnabled; }
		set { mEnabled = value; SetSprite(value ? normalSprite : disabledSprite); }
	}

	void SetSprite(string name)
	{
		if (target != null && !string.IsNullOrEmpty(name)) target.spriteName = name;
	}

	void OnPress(bool isPressed) { if (enabled && mEnabled) SetSprite(isPressed ? pressedSprite : normalSprite); }
}

/// <summary>A text field: keeps its text (shown on its label), checks typed characters, and on submit sends its text
/// to eventReceiver's functionName (NGUI 2.x: by default its own object's OnSubmit).</summary>
public class UIInput : MonoBehaviour
{
	public delegate char Validator(string currentText, char nextChar);

	public UILabel label;
	public Validator validator;
	public bool selected;
	public GameObject eventReceiver;
	public string functionName = "OnSubmit";
	string mText = "";

	public string text
	{
		get { return mText; }
		set { mText = value ?? ""; if (label != null) label.text = mText; }
	}

	/// <summary>Types characters into the field; the validator may change or (with '\0') drop each one.</summary>
	public void Insert(string input)
	{
		string s = mText;
		foreach (char ch in input ?? "")
		{
			char c = validator != null ? validator(s, ch) : ch;
			if (c != '\0') s += c;
		}
		text = s;
	}

	/// <summary>Enter pressed: eventReceiver (none set: the field's own object) gets functionName with the text.</summary>
	public void Submit()
	{
		if (eventReceiver == null) eventReceiver = gameObject;
		eventReceiver.SendMessage(functionName, mText, SendMessageOptions.DontRequireReceiver);
	}
}

/// <summary>A drop-down list: keeps its items and the selected one, shows it, and reports a change.</summary>
public class UIPopupList : MonoBehaviour
{
	public delegate void OnSelectionChange(string item);

	public List<string> items = new List<string>();
	public UILabel textLabel;
	public OnSelectionChange onSelectionChange;
	string mSelection;

	public string selection
	{
		get { return mSelection; }
		set
		{
			if (mSelection == value) return;
			mSelection = value;
			if (textLabel != null) textLabel.text = value;
			if (onSelectionChange != null) onSelectionChange(value);
		}
	}
}

/// <summary>Base for scripts that step with real time whatever Time.timeScale is.</summary>
public class IgnoreTimeScale : MonoBehaviour
{
	float mLast = -1f;

	/// <summary>Real seconds since the previous call (0 on the first).</summary>
	protected float UpdateRealTimeDelta()
	{
		float now = Time.realtimeSinceStartup;
		float delta = mLast < 0f ? 0f : Mathf.Max(0f, now - mLast);
		mLast = now;
		return delta;
	}
}
