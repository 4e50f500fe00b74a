/*
 * Applies layout overrides stored for one screen aspect ratio. Each controller is tagged with a
 * Resolutions value, and isCurrentResolution matches it against the window's width-to-height ratio
 * times 100. On a match, every UIResolutionItem writes its stored values onto a transform and,
 * when switched on, a UIPanel clip range, RectTransform, BoxCollider, SpringPanel and
 * MGMapContainer. Items are applied in Awake and again on enable when triggerOnEnabled is set;
 * ApplaySpringPanelOnly reapplies just the spring panel target.
 */
using UnityEngine;

public class UIResolutionController : MonoBehaviour {
    public bool triggerOnEnabled;
    public UIResolutionItem[] uiItems;

	/// <summary>
	/// Unity calls OnEnable right after Awake on an active object, so with triggerOnEnabled set the
	/// items are applied twice at startup.
	/// </summary>
	void OnEnable () {
        if (isCurrentResolution && triggerOnEnabled)
            foreach (UIResolutionItem item in uiItems) {
                item.applay(gameObject);
            }
	}

    public void ApplaySpringPanelOnly() {
        if (isCurrentResolution) {
            foreach (UIResolutionItem item in uiItems) {
                item.applaySpringPanelOnly(gameObject);
            }
        }
    }

    void Awake() {
        if (isCurrentResolution) {
            foreach (UIResolutionItem item in uiItems) {
                item.applay(gameObject);
            }
        }
    }


    [System.Serializable]
    public class UIResolutionItem {
        public Transform transform;
        public Vector3 position;
        public bool pXEnabled = true;
        public bool pYEnabled = true;
        public bool pZEnabled = true;
        public Vector3 size;
        public bool sXEnabled = true;
        public bool sYEnabled = true;
        public bool sZEnabled = true;

        public UIPanel panel;
        public bool panelEnabled;
        public Vector4 uiPanelClipRange;
        public bool upcCenterXEnabled = true;
        public bool upcCenterYEnabled = true;
        public bool upcSizeXEnabled = true;
        public bool upcSizeYEnabled = true;

        public RectTransform rectTransform;
        public bool rtEnabled;
        public bool rtOffsetEnabled;
        public Vector2 rtSize;
        public bool rtXEnabled = true;
        public bool rtYEnabled = true;
        public Vector2 rtPosition;
        public bool rtWidthEnabled = true;
        public bool rtHeightEnabled = true;

        public BoxCollider boxCollider;
        public bool boxColliderEnabled;
        public Vector3 bcSize;
        public bool bcSizeXEnabled = true;
        public bool bcSizeYEnabled = true;
        public bool bcSizeZEnabled = true;
        public Vector3 bcCenter;
        public bool bcCenterXEnabled = true;
        public bool bcCenterYEnabled = true;
        public bool bcCenterZEnabled = true;

        public SpringPanel springPanel;
        public bool springPanelEnabled;
        public Vector3 springPanelTarget = Vector3.zero;
        public bool springPanelTargetXEnabled = true;
        public bool springPanelTargetYEnabled = true;
        public bool springPanelRapidlyUpdate = true;

        public MGMapContainer mapContainer;
        public bool mpcEnabled;
        public MGMapContainer.MGUIPanelSize mpcMapSize;
        public bool mpcMapSizeWidthEnabled = true;
        public bool mpcMapSizeHeightEnabled = true;

        /// <summary>
        /// Nothing is applied when transform is null, including the optional groups below. Example:
        /// position (10,20,0) with pYEnabled false on a localPosition of (0,5,3) gives (10,5,0).
        /// </summary>
        public void applay(GameObject sender) {
            if (transform != null) {
                Vector3 transform_pos = transform.localPosition;
                if (pXEnabled)
                    transform_pos.x = position.x;
                if(pYEnabled)
                    transform_pos.y = position.y;
                if(pZEnabled)
                    transform_pos.z = position.z;
                transform.localPosition = transform_pos;

                Vector3 transform_size = transform.localScale;
                if (sXEnabled)
                    transform_size.x = size.x;
                if(sYEnabled)
                    transform_size.y = size.y;
                if(sZEnabled)
                    transform_size.z = size.z;
                transform.localScale = transform_size;

                if (panelEnabled && panel != null) {
                    // x and y of clipRange are set by the center flags, z and w by the size flags.
                    Vector4 upcc = panel.clipRange;
                    if (upcCenterXEnabled)
                        upcc.x = uiPanelClipRange.x;
                    if(upcCenterYEnabled)
                        upcc.y = uiPanelClipRange.y;
                    if(upcSizeXEnabled)
                        upcc.z = uiPanelClipRange.z;
                    if(upcSizeYEnabled)
                        upcc.w = uiPanelClipRange.w;
                    panel.clipRange = upcc;
                }

                // rtXEnabled and rtYEnabled pick the sizeDelta axes; rtWidthEnabled and
                // rtHeightEnabled pick the anchoredPosition axes.
                if (rtEnabled && rectTransform != null)
                {
                    Vector2 rt_size = rectTransform.sizeDelta;
                    Vector2 rt_pos = rectTransform.anchoredPosition;
                    if (rtXEnabled)
                        rt_size.x = rtSize.x;
                    if(rtYEnabled)
                        rt_size.y = rtSize.y;
                    if(rtWidthEnabled)
                        rt_pos.x = rtPosition.x;
                    if(rtHeightEnabled)
                        rt_pos.y = rtPosition.y;
                    // In offset mode the same vectors become insets: offsetMax takes the merged
                    // position negated, so (10,20) gives (-10,-20), and offsetMin takes the merged
                    // size.
                    if (!rtOffsetEnabled)
                    {
                        rectTransform.sizeDelta = rt_size;
                        rectTransform.anchoredPosition = rt_pos;
                    }
                    else
                    {
                        Debug.LogError("rectTransform.offsetMax");
                        rectTransform.offsetMax = -rt_pos;
                        rectTransform.offsetMin = rt_size;
                    }
                }

                if (boxColliderEnabled && boxCollider != null)
                {
                    Vector3 bc_size = boxCollider.size;
                    if (bcSizeXEnabled)
                        bc_size.x = bcSize.x;
                    if(bcSizeYEnabled)
                        bc_size.y = bcSize.y;
                    if(bcSizeZEnabled)
                        bc_size.z = bcSize.z;
                    boxCollider.size = bc_size;

                    Vector3 bc_center = boxCollider.center;
                    if(bcCenterXEnabled)
                        bc_center.x = bcCenter.x;
                    if(bcCenterYEnabled)
                        bc_center.y = bcCenter.y;
                    if(bcCenterZEnabled)
                        bc_center.z = bcCenter.z;
                    boxCollider.center = bc_center;
                }


                // Only x and y of target are set, so z keeps its value. Unlike
                // applaySpringPanelOnly, this path does not enable the SpringPanel.
                if (springPanelEnabled && springPanel != null)
                {
                    if(springPanelTargetXEnabled)
                        springPanel.target.x = springPanelTarget.x;
                    if(springPanelTargetYEnabled)
                        springPanel.target.y = springPanelTarget.y;
                    springPanel.rapidlyUpdate = springPanelRapidlyUpdate;
                }

                // init is called with the container whenever this group is on, even if both size
                // flags are off.
                if (mpcEnabled && mapContainer != null)
                {
                    if(mpcMapSizeWidthEnabled)
                        mapContainer.mapSize.width = mpcMapSize.width;
                    if(mpcMapSizeHeightEnabled)
                        mapContainer.mapSize.height = mpcMapSize.height;
                    mapContainer.mapSize.init(mapContainer.container);
                }
            }
        }

        /// <summary>
        /// Reapplies only the spring panel target, then enables the SpringPanel component. Unlike
        /// applay, a missing transform is logged with the sender's name.
        /// </summary>
        public void applaySpringPanelOnly(GameObject sender) {
            if (transform != null) {
                if (springPanelEnabled && springPanel != null) {
                    if (springPanelTargetXEnabled)
                        springPanel.target.x = springPanelTarget.x;
                    if (springPanelTargetYEnabled)
                        springPanel.target.y = springPanelTarget.y;
                    springPanel.rapidlyUpdate = springPanelRapidlyUpdate;
                    springPanel.enabled = true;
                }
            }
            else {
                Debug.LogError("One of the ui item transform in " + sender.name + " items is not set!!");
            }
        }
    }


    /// <summary>
    /// Names are compared as text with "RE_" plus the rounded ratio, so each name must spell the
    /// ratio times 100 as a whole number.
    /// </summary>
    public enum Resolutions { RE_125, RE_133, RE_150, RE_160, RE_178, RE_171, RE_177, RE_167 }
    public Resolutions resolution = Resolutions.RE_133;

    /// <summary>
    /// Uses the window size in pixels: 1920 by 1080 gives 177.78.
    /// </summary>
    public static float currentResolutionRatio {
        get {
            float current = (float)Screen.width / (float)Screen.height * 100f;
            return current;
        }
    }

    /// <summary>
    /// Format "n0" rounds to a whole number, so 177.78 becomes "RE_178". The one-up and one-down
    /// variants shift the ratio by 1 before rounding.
    /// </summary>
    public static string currentResolution {
        get {
            float current = currentResolutionRatio;
            return "RE_" + current.ToString("n0");
        }
    }
    public static string currentResolutionOneUp {
        get {
            float current = currentResolutionRatio + 1;
            return "RE_" + current.ToString("n0");
        }
    }
    public static string currentResolutionOneDown {
        get {
            float current = currentResolutionRatio - 1;
            return "RE_" + current.ToString("n0");
        }
    }

    /// <summary>
    /// Uses Screen.currentResolution instead of the window size.
    /// </summary>
    public static string currentScreenResolution {
        get {
            float current = (float)Screen.currentResolution.width / (float)Screen.currentResolution.height * 100f;
            return "RE_" + current.ToString("n0");
        }
    }
    /// <summary>
    /// Accepts a tag within one step of the rounded ratio. For 1920 by 1080 the strings are RE_178,
    /// RE_179 and RE_177, so RE_177 and RE_178 both match.
    /// </summary>
    public bool isCurrentResolution {
        get {
            if (resolution.ToString() == currentResolution)
                return true;
            if (resolution.ToString() == currentResolutionOneUp)
                return true;
            if (resolution.ToString() == currentResolutionOneDown)
                return true;

            return false;
        }
    }
    /// <summary>
    /// Exact match only, without the one-step tolerance of isCurrentResolution.
    /// </summary>
    public bool isCurrentScreenResolution {
        get {
            return resolution.ToString() == currentScreenResolution;
        }
    }
}
