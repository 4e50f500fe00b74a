/*
 * Serializable record of one timed wait: its type, ID, duration and free-form data. It also holds
 * a runtime timer fetched by ID from UnbiasedTimerManager on first use. update, called each frame
 * by its owner, raises a tick event when the elapsed whole seconds change, and the completion
 * event once the timer is no longer active.
 */
using UnityEngine;
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;

[Serializable]
public class RealTimeDelay
{
    public enum DelayType { Upgrade, Car, SpecialCarOffer};

    public DelayType delayType;

    public string ID;

    public int timeInSeconds = 300;

    public Dictionary<string, object> data;

    /// <summary>
    /// Last whole-second elapsed value seen by update, so checks run once per change.
    /// </summary>
    public int previousElapsedTimeInSeconds;

    public int _startTimeInSec;

    private bool _ignoreTimmer;

    private UnbiasedTimer _timer;

    public RealTimeDelay()
    {
    }

    public RealTimeDelay(DelayType delayType, string ID, int timeInSeconds)
    {
        this.delayType = delayType;
        this.ID = ID;
        this.timeInSeconds = timeInSeconds;
    }

    public bool ignoreTimmer
    {
        get
        {
            return _ignoreTimmer;
        }
        set
        {
            _ignoreTimmer = value;
        }
    }

    public UnbiasedTimer timer
    {
        get
        {
            // While ignoreTimmer is set, the getter returns null without touching the cached timer
            // or the timer manager.
            if (ignoreTimmer)
            {
                return null;
            }
            else
            {
                if (_timer == null)
                {
                    // Fetched by ID and cached; if the lookup finds nothing, it is tried again on
                    // the next read.
                    _timer = UnbiasedTimerManager.Singleton.getRunTimeTimerByKey(ID);
                }
                return _timer;
            }
        }
        set
        {
            _timer = value;
        }
    }


    public void update()
    {
        // E.g. going from 4.9 s to 5.0 s changes the value from 4 to 5 and triggers one check;
        // frames within the same second do nothing, and no timer means no event.
        if (elapsedTimeInSeconds != previousElapsedTimeInSeconds)
        {
            previousElapsedTimeInSeconds = elapsedTimeInSeconds;

            if (timer != null)
            {
                if (!timer.isActive)
                {
                    Events.instance.Raise(new RealTimeDelayComplitedEvent(this));
                }
                else
                {
                    Events.instance.Raise(new RealTimeDelayTickEvent(this));
                }
            }
        }
    }

    public void complete()
    {
        // Raises completion without consulting any timer, as DelayManager does when delays are
        // ignored.
        Events.instance.Raise(new RealTimeDelayComplitedEvent(this));
    }

    public int elapsedTimeInSeconds
    {
        get
        {
            int result = 0;

            if (timer != null)
            {
                // Zero while no timer is found.
                result = (int)timer.elapsedTime.TotalSeconds;
            }
            return result;
        }
    }

    public int remainingSeconds
    {
        get
        {
            int result = 0;

            if (timer != null)
            {
                result = (int)timer.remaining.TotalSeconds;
            }
            return result;
        }
    }

    public string getRemainingTime
    {
        get
        {
            // Formats the remaining seconds as four two-digit fields through Calculator.
            return Calculator.ToTimeFromSecToDay(remainingSeconds, "{0:00}:{1:00}:{2:00}:{3:00}");
        }
    }
}
