/*
 * Shows two on-screen markers that follow a "next" and a "previous" opponent transform, each with
 * a profile image. Start creates both markers from the prefab under the tracking parent from the
 * top panel settings, or under the UI camera. The next marker is red and the previous one grey.
 * The two Set methods retarget a marker, swap its image only when the target object changes, and
 * hide it when given null. isActive shows or hides both markers together with this object.
 */
using UnityEngine;

public class RaceOpponentsIndicator : MonoBehaviour
{
    public GameObject trackingPrefab;

    /// <summary>
    /// Read from the top panel settings in Start; when it is null, the markers are parented to the
    /// UI camera instead.
    /// </summary>
    [HideInInspector]
    public GameObject trackingTargetParent;

    public static RaceOpponentsIndicator Singleton { get; private set; }

    TrackingTarget _nextOpTrackingTarget;
    TrackingTarget _prevOpTrackingTarget;

    UICamera _UICamera;

    /// <summary>
    /// Singleton is set only when an AsyncManager exists; otherwise it is left unchanged.
    /// </summary>
    void Awake()
    {
        if (AsyncManager.Singleton != null)
        {
            Singleton = this;
        }
    }

    public bool isActive
    {
        get { return gameObject.activeSelf; }
        // The marker fields stay null until Start creates them, hence these checks.
        set
        {
            if (_nextOpTrackingTarget != null)
            {
                _nextOpTrackingTarget.isActive = value;
            }
            if (_prevOpTrackingTarget != null)
            {
                _prevOpTrackingTarget.isActive = value;
            }

            gameObject.SetActive(value);
        }
    }

    /// <summary>
    /// A non-null transform uses _nextOpTrackingTarget without a check, so Start must have created
    /// the markers. A null image falls back to the game's default profile image, and index is
    /// passed on to setProfileImage.
    /// </summary>
    public void SetNextOpponentTarget(Transform _transform, Texture2D _image, int index = 0)
    {
        if (_transform != null)
        {
            if (_nextOpTrackingTarget.target != null)
            {
                // The image is reloaded only when a different object is targeted, not on every
                // call for the same opponent.
                if (_transform.gameObject != _nextOpTrackingTarget.target.gameObject)
                {
                    _nextOpTrackingTarget.setProfileImage(_image != null ? _image : GameManager.Singleton.defaultProfileImage, index);
                }

            }
            else
            {
                _nextOpTrackingTarget.setProfileImage(_image != null ? _image : GameManager.Singleton.defaultProfileImage, index);
            }

            _nextOpTrackingTarget.target = _transform;

            if (!_nextOpTrackingTarget.isActive)
            {
                _nextOpTrackingTarget.isActive = true;
            }
        }
        else
        {
            // A null transform only hides the marker and keeps its last target, so a later call
            // with that same object keeps the old image.
            if (_nextOpTrackingTarget.isActive)
            {
                _nextOpTrackingTarget.isActive = false;
            }
        }
    }

    /// <summary>
    /// Mirrors SetNextOpponentTarget for the grey previous-opponent marker.
    /// </summary>
    public void SetPreviousOpponentTarget(Transform _transform, Texture2D _image, int index = 0)
    {
        if (_transform != null)
        {
            if (_prevOpTrackingTarget.target != null)
            {
                if (_transform.gameObject != _prevOpTrackingTarget.target.gameObject)
                {
                    _prevOpTrackingTarget.setProfileImage(_image != null ? _image : GameManager.Singleton.defaultProfileImage, index);
                }
            }
            else
            {
                _prevOpTrackingTarget.setProfileImage(_image != null ? _image : GameManager.Singleton.defaultProfileImage, index);
            }

            _prevOpTrackingTarget.target = _transform;

            if (!_prevOpTrackingTarget.isActive)
            {
                _prevOpTrackingTarget.isActive = true;
            }
        }
        else
        {
            if (_prevOpTrackingTarget.isActive)
            {
                _prevOpTrackingTarget.isActive = false;
            }
        }
    }

    // Use this for initialization
    void Start()
    {
        _UICamera = (UICamera)FindObjectOfType(typeof(UICamera));
        trackingTargetParent = TopPanel.Singleton.settings.ui.trackingTargetParent;

        // Without a prefab or a UI camera no markers are created, so the Set methods must not then
        // be called with a transform.
        if (trackingPrefab && _UICamera)
        {
            GameObject tempGo = Instantiate(trackingPrefab, _UICamera.transform.position, _UICamera.transform.rotation) as GameObject;
            _nextOpTrackingTarget = tempGo.GetComponent<TrackingTarget>();

            _nextOpTrackingTarget.transform.parent = trackingTargetParent == null? _UICamera.transform : trackingTargetParent.transform;
            // Unit scale is set after reparenting, because assigning parent keeps the world scale
            // and would otherwise change the local scale.
            _nextOpTrackingTarget.transform.localScale = Vector3.one;
            _nextOpTrackingTarget.gameObject.name = "Next Opponent Tracking Target";
            // The depths 100 and 101 give the two markers a fixed draw order when they overlap.
            _nextOpTrackingTarget.GetComponentInChildren<UISprite>().depth = 100;
            _nextOpTrackingTarget.setCollor(Color.red);
            _nextOpTrackingTarget.camera = Camera.main;


            tempGo = Instantiate(trackingPrefab, _UICamera.transform.position, _UICamera.transform.rotation) as GameObject;
            _prevOpTrackingTarget = tempGo.GetComponent<TrackingTarget>();

            _prevOpTrackingTarget.transform.parent = trackingTargetParent == null ? _UICamera.transform : trackingTargetParent.transform;
            _prevOpTrackingTarget.transform.localScale = Vector3.one;
            _prevOpTrackingTarget.gameObject.name = "Previous Opponent Tracking Target";
            _prevOpTrackingTarget.GetComponentInChildren<UISprite>().depth = 101;
            _prevOpTrackingTarget.camera = Camera.main;
            _prevOpTrackingTarget.setCollor(Color.grey);
        }
    }
}
