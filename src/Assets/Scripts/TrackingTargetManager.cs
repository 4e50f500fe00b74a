/*
 * Points a single tracking indicator at the nearest of a fixed list of transforms. Start
 * instantiates the indicator under trackingTargetParent, or under the UI camera when none is set,
 * colours its arrow, gives it the main camera and the icon sprite, and leaves it inactive. Every
 * checkTargetDelay seconds, Update retargets it to the target nearest the player's car and
 * activates it only when one is found.
 */
using System;
using UnityEngine;

public class TrackingTargetManager : MonoBehaviour
{
    public Camera _UICamera;
    public GameObject trackingTargetPrefab;
    public GameObject trackingTargetParent;
    public Transform[] targets;
    private Player _player;
    private TrackingTarget _trackingTarget;
    private float _currentCheckTargetDelay;
    public Color color = Color.red;

    public float checkTargetDelay = 1.0f;
    public string trackingTargetIcon = "Sprite_Wanted";

    // Use this for initialization
    void Start()
    {
        _player = GameManager.Player;

        if (trackingTargetPrefab && _UICamera)
        {
            GameObject obj =
                UnityEngine.Object.Instantiate(trackingTargetPrefab, _UICamera.transform.position, _UICamera.transform.rotation) as GameObject;
			_trackingTarget = obj.GetComponent<TrackingTarget>();

			// Depth 1 for the arrow and 2 for the icon makes NGUI draw the icon above the arrow.
			if(_trackingTarget.arrow != null && _trackingTarget.arrow.GetComponentInChildren<UISprite>() != null) {
				_trackingTarget.arrow.GetComponentInChildren<UISprite>().depth = 1;
			}

            if(_trackingTarget.icon != null && _trackingTarget.icon.GetComponentInChildren<UISprite>() != null) {
                _trackingTarget.icon.GetComponentInChildren<UISprite>().depth = 2;
			}

			_trackingTarget.transform.parent = ((trackingTargetParent == null) ? _UICamera.transform : trackingTargetParent.transform);
			_trackingTarget.transform.localScale = Vector3.one;


			_trackingTarget.setCollor(color);
            _trackingTarget.camera = Camera.main;
            _trackingTarget.gameObject.SetActive(false);

            _trackingTarget.iconSprite = trackingTargetIcon;
        }

    }

    // Update is called once per frame
    void Update()
    {
        // No checks run without a car or targets, and the delay timer advances only while both
        // exist.
        if (_player.car == null || targets.Length == 0)
            return;

        
        _currentCheckTargetDelay += Time.deltaTime;
        if (_currentCheckTargetDelay >= checkTargetDelay)
        {
            _currentCheckTargetDelay = 0.0f;
            _trackingTarget.target = getNearestTarget();
            _trackingTarget.gameObject.SetActive(_trackingTarget.target != null);
        }
    }

    private Transform getNearestTarget()
    {
        float dist = float.PositiveInfinity;
        Transform nearestTarget = null;
        foreach (Transform target in targets)
        {
            Vector3 targetPosition = target.position;
            // Squared distance orders targets the same way as true distance without a square root,
            // and ties keep the earlier entry.
            float newDist = (targetPosition - _player.car.transform.position).sqrMagnitude;
            if (newDist < dist)
            {
                nearestTarget = target;
                dist = newDist;
            }
        }
        return nearestTarget;
    }
}
