/*
 * Detects donut and drift stunts from how far the player's car turns. Each LateUpdate passes the
 * car's rotation to DonutDriftAction, which adds up per-frame turning while it stays at or above a
 * threshold. When the turning drops below the threshold it raises a DonutEvent or DriftEvent.
 * PlayerActionManagerEvent can suspend detection; while suspended, and on
 * ResetPlayerActionManagerEvent, only the stored rotation is refreshed, so turns made in the
 * meantime are not counted.
 */
using UnityEngine;
using System;

public class PlayerActionManager : MonoBehaviour
{
    public DonutDriftAction donutDriftAction;

    Player player;
    Car playerCar;
    Transform playerCarTransform;

    void Start()
    {
        player = GameManager.Player;
        playerCar = player.car;
        playerCarTransform = playerCar.transform;
    }

    void OnEnable()
    {
        Events.instance.AddListener<ResetPlayerActionManagerEvent>(OnResetPlayerActionManager);
        Events.instance.AddListener<PlayerActionManagerEvent>(OnPlayerActionManager);
    }

    void OnDisable()
    {
        Events.instance.RemoveListener<ResetPlayerActionManagerEvent>(OnResetPlayerActionManager);
        Events.instance.RemoveListener<PlayerActionManagerEvent>(OnPlayerActionManager);
    }

    bool _isActive = true;
    void LateUpdate()
    {
        // Keeps the last rotation current, so the first active frame compares against the present
        // pose rather than the pose from when detection was suspended.
        if (!_isActive)
        {
            donutDriftAction.setPreviousRotation(playerCarTransform.rotation);
            return;
        }

        donutDriftAction.update(playerCarTransform.rotation, player.isControleOn);
    }

    void OnResetPlayerActionManager(ResetPlayerActionManagerEvent e)
    {
        donutDriftAction.setPreviousRotation(playerCarTransform.rotation);
    }

    void OnPlayerActionManager(PlayerActionManagerEvent e)
    {
        _isActive = e.isActive;
    }

    [Serializable]
    public class DonutDriftAction
    {
        public Donut donut;
        public Drift drift;

        [Serializable]
        public class Donut
        {
            public string text = "Donut!";
            public int xp = 20;
            public float angle = 270f;
        }

        [Serializable]
        public class Drift
        {
            public string text = "Drift!";
            public int xp = 5;
            public float angle = 100f;
        }

        bool donutActive = false;
        float donutCurAngle = 0;

        /// <summary>
        /// Degrees of turn per frame needed to start or continue a turn, so detection depends on
        /// the frame rate.
        /// </summary>
        public float turnThreshold = 0.5f;

        Quaternion previousRotation = Quaternion.identity;

        public void setPreviousRotation(Quaternion rotation)
        {
            previousRotation = rotation;
        }

        /// <summary>
        /// Compares only the angle parts of the two rotations and ignores their axes; the absolute
        /// DeltaAngle, from 0 to 180, is this frame's turn.
        /// </summary>
        public void update(Quaternion rotation, bool _isEnabled)
        {
            float prevAngle;
            Vector3 prevAxis;
            previousRotation.ToAngleAxis(out prevAngle, out prevAxis);

            float curAngle;
            Vector3 curAxis;
            rotation.ToAngleAxis(out curAngle, out curAxis);

            float diff = Mathf.DeltaAngle(prevAngle, curAngle);
            if (diff < 0)
            {
                diff = diff * -1;
            }
            // A new turn starts at 0, and this frame's diff is added below because donutActive is
            // now true.
            if (!donutActive && diff >= turnThreshold)
            {

                donutActive = true;
                donutCurAngle = 0;
            }
            else if (donutActive && diff < turnThreshold)
            {
                // The bigger stunt wins when a turn ends. At 2 degrees per frame, 60 frames sum to
                // 120 and give a drift, while 150 frames sum to 300 and give a donut; the ending
                // frame's diff is not added.
                if (donutCurAngle > donut.angle)
                {
                    if (StuntXp.Singleton != null)
                    {
                        // Without player control no event is raised, but the turn is still
                        // consumed and cleared.
                        if(_isEnabled)
                        {
                            Events.instance.Raise(new DonutEvent(donut));
                        }
                    }
                }
                else if (donutCurAngle > drift.angle)
                {
                    if (StuntXp.Singleton != null)
                    {
                        if (_isEnabled)
                        {
                            Events.instance.Raise(new DriftEvent(drift));
                        }
                    }
                }
                donutActive = false;
                donutCurAngle = 0;
            }
            if (donutActive)
            {
                donutCurAngle += diff;
            }

            previousRotation = rotation;
        }
    }
}
