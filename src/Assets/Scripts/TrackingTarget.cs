/*
 * Draws an on-screen indicator that points toward a world target. Each frame Update projects the
 * target through camera, clamps its offset from an anchor point (horizontal centre, a third of the
 * height) to a circle of radius height/3, places texture there and turns the arrow and icon toward
 * the target. In multi-target mode it first picks the nearest active key of targets and uses its
 * value as the icon sprite. HideType and TrackingBehavior control hiding, fading, pulsing and
 * pinging, all through the alpha of the UIPanel on texture.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TrackingTarget : MonoBehaviour
{
    public enum HideType { InRadius, OnScreen, PvpInRadius}
    public enum TrackingBehavior { Constant, Pulse, PingExact, PingInitial};

    private Transform _target;
    /// <summary>
    /// Maps each candidate to the sprite name shown when it becomes the nearest; it is read only
    /// when multipleTargets is set.
    /// </summary>
    public Dictionary<Transform,string> targets = new Dictionary<Transform,string>();
    private Renderer targetRenderer;
    public GameObject arrow;
    public GameObject icon;
    public bool autoParent;
    public float maxScale = 1.0f;
    public float minScale = 0.3f;
    private UISprite _iconSprite;
    private UITexture _profileTexture;
    public bool multipleTargets;
    public Camera camera;
    public Transform texture;
    protected UIPanel _uiPanel;
    protected UISprite _textureUISprite;
    protected Vector3 texturePosition = Vector3.zero;
    public TrackingBehavior behaviour;
    public HideType hideWhen;
    public float onTime = 1f;
    public float offTime = 2f;
    public float pulseTime = 2f;
    private float pulsetimer;
    private float pingTimer;
    private bool pulseDir = true;
    public bool resize = true;
    Texture defaultImage;
    bool hidden;
    bool needToHide;

    /// <summary>
    /// Setting a target also caches its first child Renderer, which HideType.OnScreen needs.
    /// </summary>
    public Transform target
    {
        get { return _target; }
        set {
            _target = value;
            if (_target != null) 
                targetRenderer = _target.GetComponentInChildren<Renderer>();
        }
    }

    public string iconSprite
    {
        get
        {
            if (icon == null || _iconSprite == null)
                return null;
            return _iconSprite.spriteName;
        }
        set
        {
            if (icon != null && _iconSprite != null)
                _iconSprite.spriteName = value;
        }
    }

    public UIPanel uiPanel
    {
        get { return _uiPanel; }
    }

    private bool active = true;
    /// <summary>
    /// isActive and isHidden both write the panel alpha, so whichever is set last decides
    /// visibility. With isActive false, Update does nothing.
    /// </summary>
    public bool isActive 
    {
        get { return active; }
        set
        {
            active = value;
            uiPanel.alpha = value ? 1 : 0; 
        }
    }

    private bool isHidden
    {
        get { return hidden; }
        set
        {
            hidden = value;
            uiPanel.alpha = value ? 0 : 1; 
        }
    }

    public void setCollor(Color _collor)
    {
        arrow.GetComponent<UISprite>().color = _collor;
    }

    public void setProfileImage(Texture2D _image, int index)
    {
        if (_image == null || _profileTexture == null)
        {
            if (_profileTexture != null)
                _profileTexture.mainTexture = defaultImage;
            return;
        }
        _profileTexture.gameObject.SetActive(true);
        _profileTexture.mainTexture = _image;
    }

    // Use this for initialization
    private bool first = true;
    void Awake()
    {
        if (_profileTexture != null)
        {
            defaultImage = GameManager.Singleton.defaultProfileImage;
        }


        if (icon != null)
        {
            _iconSprite = icon.GetComponentInChildren<UISprite>();
            _profileTexture = icon.GetComponentInChildren<UITexture>();
        }

        // texture must be assigned, because its UIPanel carries every alpha change and its
        // transform is moved each frame.
        _textureUISprite = texture.GetComponentInChildren<UISprite>();
        _uiPanel = texture.GetComponent<UIPanel>();
        transform.localPosition = Vector3.zero;

        StartCoroutine(waitEndOfTheFrame());
    }

    /// <summary>
    /// Waits for the end of the first frame, then up to 100 more frames for TopPanel. If TopPanel
    /// never appears, the parent is left unchanged.
    /// </summary>
    IEnumerator waitEndOfTheFrame()
    {
        yield return new WaitForEndOfFrame();
        int limit = 100;
        while (TopPanel.Singleton == null && limit > 0) {
            --limit;
            yield return null;
        }

        if (TopPanel.Singleton == null)
            yield break;

        transform.parent = TopPanel.Singleton.settings.ui.trackingTargetParent.transform;
        transform.localScale = Vector3.one;
    }

    bool targetSet = false;
    void LateUpdate()
    {
        if (!targetSet && TopPanel.Singleton)
        {
            targetSet = true;
            if (autoParent)
                transform.parent = TopPanel.Singleton.settings.ui.trackingTargetParent.transform;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (!isActive || GameManager.Player.car == null || camera == null) return;
        var prevTarget = target;
        transform.localPosition = Vector3.zero;

        if (multipleTargets && targets.Count > 0)
        {
            target = null;

            // Picks the nearest key whose object is active in the hierarchy; on equal distance the
            // first one found is kept.
            foreach (var t in targets.Keys)
            {
                if (!t.gameObject.activeInHierarchy) continue;
                if (target == null || Vector3.Distance(GameManager.Player.car.transform.position, target.position) > Vector3.Distance(GameManager.Player.car.transform.position, t.position))
                {
                    target = t;
                }
            }

            // The icon sprite changes only when the chosen target differs from last frame's, or
            // when there was none before.
            if (target != null && (prevTarget == null || (target != prevTarget && targets.ContainsKey(target))))
            {
                iconSprite = targets[target];
            }
        }

        // Without a target in single mode the indicator deactivates, and nothing in this class
        // sets isActive back, so a caller must. In multi mode it only hides and returns once a
        // target is active again.
        if (!multipleTargets && target == null)
        {
            isActive = false;
            return;
        }

        if (multipleTargets && target == null)
        {
            isHidden = true;
            return;
        }
        else
            isHidden = false;

        var targetScreenposition = camera.WorldToScreenPoint(target.position);
        // A point behind the camera projects mirrored, so negating x and y puts the clamped
        // position on the side the target is actually on.
        var isInFront = Vector3.Dot(camera.transform.forward, target.position - camera.transform.position) > 0;
        if (!isInFront)
        {
            targetScreenposition.y = targetScreenposition.y * -1;
            targetScreenposition.x = targetScreenposition.x * -1;
        }

        // Integer division: at 1920x1080 the anchor is (960, 360) and the radius is 360 pixels.
        var middleOfScreen = new Vector3(Screen.width / 2, Screen.height / 3, 1);
        var radius = Screen.height / 3;
        var len = targetScreenposition - middleOfScreen;
        needToHide = false;
        switch (hideWhen)
        {
            case HideType.InRadius:
                // Inside the circle the indicator hides. Outside it, the fade input is the excess
                // distance clamped to 0..1.3r; with r 360 and an offset of 540 this gives 180 of a
                // 468 range.
                needToHide = len.magnitude < radius;

                    float a = Mathf.Clamp(len.magnitude - radius, 0, radius * 1.3f);                    
                    uiPanel.alpha = Calculator.Map(a, 0, radius * 1.3f, 0, 1);
                    if (_profileTexture != null)
                        _profileTexture.alpha = uiPanel.alpha;

                break;
            case HideType.OnScreen:
                // Renderer.isVisible is true when any camera renders the target, so the indicator
                // hides while the target is in view.
                needToHide = targetRenderer.isVisible;
                break;
            case HideType.PvpInRadius:
                // Uses the same hiding rule, but the fade input starts at twice the radius, so an
                // offset of 900 with r 360 gives 180.
                needToHide = len.magnitude < radius;
                    float b = Mathf.Clamp(len.magnitude - radius*2, 0, radius * 1.3f);
                    uiPanel.alpha = Calculator.Map(b, 0, radius * 1.3f, 0, 1);
                    if (_profileTexture != null)
                        _profileTexture.alpha = uiPanel.alpha;
                break;
        }

        if (needToHide)
        {
            if (!isHidden)
                isHidden = true;
        }
        else
        {
            if (isHidden)
                isHidden = false;

            var dist = Vector3.Distance(target.position, GameManager.Player.car.transform.position);
            // Closeness score: 29 units or less gives 100, 50 gives 79, and 129 or more gives 0.
            // The score feeds the scale when resize is on.
            dist = 100 - Mathf.Clamp(dist - 29, 0, 100);
            if (resize) {
                var tmp = Calculator.Map(dist, 29, 100, minScale, maxScale);

                texture.localScale = new Vector3(tmp, tmp, 1);
            }
        }

        // Clamping keeps the indicator on the circle. Subtracting half the screen turns pixels
        // into coordinates around the screen centre, which puts the anchor height/6 below it (y
        // -180 at 1080 high).
        targetScreenposition = middleOfScreen + Vector3.ClampMagnitude(len, radius);
        targetScreenposition.y -= (Screen.height / 2);
        targetScreenposition.x -= (Screen.width / 2);
        targetScreenposition.z = 1;

        // Ping modes flip between full and zero alpha, staying on for onTime and off for offTime,
        // and run only while the indicator is not hidden. Any alpha other than exactly 1 counts as
        // off.
        if (behaviour == TrackingBehavior.PingExact || behaviour == TrackingBehavior.PingInitial)
        {
            if (!isHidden)
            {
                pingTimer += Time.deltaTime;
                bool onState = uiPanel.alpha == 1 ? true : false;
                if ((onState && pingTimer >= onTime) || (!onState && pingTimer >= offTime))
                {
                    pingTimer = 0;
                    uiPanel.alpha = !onState ? 1 : 0;
                    // PingInitial takes its position and arrow direction only when it turns on.
                    // After the first frame it returns before the placement below, so it holds
                    // that snapshot until the next ping.
                    if (!onState &&  behaviour == TrackingBehavior.PingInitial)
                    {
                        texture.localPosition = targetScreenposition * UIRoot.GetPixelSizeAdjustment(texture.gameObject);;

                        var screenPosition = camera.WorldToScreenPoint(target.position);
                        if (screenPosition.z < 0)
                        {
                            screenPosition = screenPosition * -1;
                        }
                        Vector3 forward3 = screenPosition - middleOfScreen;
                        forward3.z = 0;
                        arrow.transform.localRotation = Quaternion.FromToRotation(new Vector3(0, 1, 0), forward3.normalized);
                        if (icon != null)
                            icon.transform.localRotation = Quaternion.FromToRotation(new Vector3(0, 1, 0), forward3.normalized);
                    }
                }

                if (behaviour == TrackingBehavior.PingInitial && !first)
                    return;
                else if (first)
                    first = false;
            }
        }

        if (behaviour == TrackingBehavior.Pulse)
        {
            pulsetimer += Time.deltaTime;
            // Pulse fades linearly between 1 and 0 over pulseTime and then reverses; with
            // pulseTime 2, half a second into a fade-out the alpha is 0.75.
            uiPanel.alpha = Mathf.Lerp(pulseDir ? 1 : 0, pulseDir ? 0 : 1, (pulsetimer / pulseTime));
            if ((pulsetimer / pulseTime) >= 1)
            {
                pulseDir = !pulseDir;
                pulsetimer = 0;
            }
        }

        texture.localPosition = targetScreenposition * UIRoot.GetPixelSizeAdjustment(texture.gameObject);

        var screenPosition2 = camera.WorldToScreenPoint(target.position);
        if (screenPosition2.z < 0)
        {
            screenPosition2 = screenPosition2 * -1;
        }
        Vector3 forward = screenPosition2 - middleOfScreen;
        forward.z = 0;
        // The arrow and icon rotate from straight up toward the target's screen direction from the
        // anchor. z is zeroed so the rotation stays in the screen plane, and a point behind the
        // camera is negated whole.
        arrow.transform.localRotation = Quaternion.FromToRotation(new Vector3(0, 1, 0), forward.normalized);
        if(icon != null)
            icon.transform.localRotation = Quaternion.FromToRotation(new Vector3(0, 1, 0), forward.normalized);

    }
}
