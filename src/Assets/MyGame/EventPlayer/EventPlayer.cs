/*
 * Runs one step of event logic. start links each check event to this player and starts it, and
 * also starts each trigger event. Check events report back through done, which counts completions.
 * When the count equals totalToCheck, done ends all the events and can raise a jump event carrying
 * jumpTo.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class EventPlayer
{
    public int id = -1;
    public EventPlayerManager parent;

    public List<CheckEvents> checkEvents = new List<CheckEvents>();
    public List<TriggerEvents> triggerEvents = new List<TriggerEvents>();

    public string description;

    /// <summary>
    /// NonSerialized, so the running count is not saved with the rest of the data; done compares it
    /// with totalToCheck.
    /// </summary>
    [NonSerialized]
    int checkedCount = 0;
    public int totalToCheck;

    public int jumpTo = -1;
    public int JumpToID = -1;

    public void start()
    {
        for (int i = 0; i < checkEvents.Count; i++)
        {
            checkEvents[i].parent = this;
            checkEvents[i].start();
        }

        for (int i = 0; i < triggerEvents.Count; i++)
        {
            triggerEvents[i].start();
        }

        // With no check events, nothing else would call done, so it is called once here. That
        // finishes the player only when totalToCheck is 1.
        if (checkEvents.Count == 0)
            done();

    }

    public void end()
    {
        for (int i = 0; i < checkEvents.Count; i++)
        {
            checkEvents[i].end();
        }

        for (int i = 0; i < triggerEvents.Count; i++)
        {
            triggerEvents[i].end();
        }
    }

    public void done(bool canJump = true)
    {
        checkedCount++;
        // An exact match is required: with totalToCheck 3, the third call ends the player.
        if (totalToCheck == checkedCount)
        {
            Debug.Log("done");
            end();

            if(canJump)
                Events.instance.Raise(new EventPlayerJumpEvent(jumpTo));
        }

    }

}
