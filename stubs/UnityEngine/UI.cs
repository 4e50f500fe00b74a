// Stand-in for Unity: UnityEngine.UI widgets (hold their values; Button.onClick and the value events work),
// Canvas and RectTransform, and the legacy network test (Network.TestConnection, Ping, MasterServer).
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }
    public partial class Canvas : Behaviour
    {
        public RenderMode renderMode;
        public Camera worldCamera;
        public int sortingOrder;
        public float scaleFactor = 1f, planeDistance = 100f;
    }
    public partial class RectTransform : Transform
    {
        public Vector2 anchoredPosition, sizeDelta, anchorMin, anchorMax, pivot = new Vector2(0.5f, 0.5f), offsetMin, offsetMax;
        public Rect rect { get { return new Rect(-sizeDelta.x * pivot.x, -sizeDelta.y * pivot.y, sizeDelta.x, sizeDelta.y); } }
    }

    public enum ConnectionTesterStatus { Error = -2, Undetermined = -1, PrivateIPNoNATPunchthrough = 0, PrivateIPHasNATPunchThrough = 1, PublicIPIsConnectable = 2, PublicIPPortBlocked = 3, PublicIPNoServerStarted = 4, LimitedNATPunchthroughPortRestricted = 5, LimitedNATPunchthroughSymmetric = 6, NATpunchthroughFullCone = 7, NATpunchthroughAddressRestrictedCone = 8 }

    /// <summary>Legacy networking: the connection test answers from the device's reachability.</summary>
    public static partial class Network
    {
        public static ConnectionTesterStatus TestConnection() { return TestConnection(false); }
        public static ConnectionTesterStatus TestConnection(bool forceTest)
        {
            return Application.internetReachability == NetworkReachability.NotReachable ? ConnectionTesterStatus.Error : ConnectionTesterStatus.PublicIPIsConnectable;
        }
    }
    public static partial class MasterServer { public static string ipAddress; public static int port; }
}

namespace UnityEngine.UI
{
    public partial class UIBehaviour : MonoBehaviour { }
    public partial class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        public Material material;
        public bool raycastTarget = true;
        public RectTransform rectTransform { get { return transform as RectTransform; } }
        public virtual void SetAllDirty() { }
    }
    public partial class MaskableGraphic : Graphic { }
    public partial class Text : MaskableGraphic
    {
        public virtual string text { get; set; } = "";
        public int fontSize = 14;
        public Font font;
        public TextAnchor alignment;
        public bool resizeTextForBestFit, supportRichText = true;
    }
    public partial class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }
        public Sprite sprite;
        public float fillAmount = 1f;
        public bool preserveAspect, fillClockwise = true;
        public Type type;
        public FillMethod fillMethod;
    }

    public partial class Selectable : UIBehaviour
    {
        public bool interactable = true;
        public Graphic targetGraphic;
        public bool IsInteractable() { return interactable && enabled; }
        public virtual void Select() { }
    }
    public partial class Button : Selectable
    {
        public partial class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        /// <summary>What a tap does: an interactable, active button invokes onClick.</summary>
        public void Press() { if (IsInteractable() && gameObject.activeInHierarchy) onClick.Invoke(); }
    }
    public partial class Toggle : Selectable
    {
        public partial class ToggleEvent : UnityEvent<bool> { }
        bool on;
        public Graphic graphic;
        public ToggleEvent onValueChanged = new ToggleEvent();
        public bool isOn { get { return on; } set { if (on == value) return; on = value; onValueChanged.Invoke(value); } }
    }
    public partial class Slider : Selectable
    {
        public partial class SliderEvent : UnityEvent<float> { }
        float current;
        public float minValue, maxValue = 1f;
        public bool wholeNumbers;
        public SliderEvent onValueChanged = new SliderEvent();
        public float value
        {
            get { return current; }
            set
            {
                float v = Mathf.Clamp(value, minValue, maxValue);
                if (wholeNumbers) v = Mathf.Round(v);
                if (v == current) return;
                current = v;
                onValueChanged.Invoke(v);
            }
        }
    }
    public partial class InputField : Selectable
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        public partial class SubmitEvent : UnityEvent<string> { }
        public partial class OnChangeEvent : UnityEvent<string> { }
        string current = "";
        public Text textComponent;
        public Graphic placeholder;
        public int characterLimit;
        public ContentType contentType;
        public bool isFocused { get; private set; }
        public SubmitEvent onEndEdit = new SubmitEvent();
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public string text
        {
            get { return current; }
            set
            {
                var v = value ?? "";
                if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
                if (v == current) return;
                current = v;
                if (textComponent != null) textComponent.text = v;
                onValueChanged.Invoke(v);
            }
        }
        public void DeactivateInputField() { isFocused = false; onEndEdit.Invoke(current); }
    }
    public partial class Dropdown : Selectable
    {
        public partial class OptionData { public string text; public Sprite image; public OptionData() { } public OptionData(string text) { this.text = text; } }
        public partial class DropdownEvent : UnityEvent<int> { }
        int current;
        public List<OptionData> options = new List<OptionData>();
        public DropdownEvent onValueChanged = new DropdownEvent();
        public Text captionText;
        public int value
        {
            get { return current; }
            set
            {
                int v = Mathf.Clamp(value, 0, Mathf.Max(0, options.Count - 1));
                if (v == current) return;
                current = v;
                if (captionText != null && v < options.Count) captionText.text = options[v].text;
                onValueChanged.Invoke(v);
            }
        }
    }
}

namespace UnityEngine
{
    /// <summary>Legacy Ping: declared by the game's ServerPing, never started.</summary>
    public sealed partial class Ping
    {
        public Ping(string address) { ip = address; }
        public string ip { get; private set; }
        public bool isDone { get { return true; } }
        public int time { get { return -1; } }
    }
}

namespace UnityEngine
{
    /// <summary>Android's Java bridge: there is no Java here; the calls are recorded and do nothing.</summary>
    public partial class AndroidJavaClass
    {
        public static readonly System.Collections.Generic.List<string> calls = new System.Collections.Generic.List<string>();
        readonly string className;
        public AndroidJavaClass(string className) { this.className = className; }
        public void CallStatic(string method, params object[] args) { calls.Add(className + "." + method); }
    }
}
