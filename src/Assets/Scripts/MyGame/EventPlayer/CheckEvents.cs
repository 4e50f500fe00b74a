/*
 * Each instance listens for race-end events between start and end, and completes once the
 * configured state arrives.
 */
using System;

[Serializable]
public class CheckOnRaceEndEvent : CheckEvent
{
    public OnRaceEndEvent.State state = OnRaceEndEvent.State.OnEnd;

    public override void start()
    {
        Events.instance.AddListener<OnRaceEndEvent>(OnRaceEnd);
    }

    public override void end()
    {
        Events.instance.RemoveListener<OnRaceEndEvent>(OnRaceEnd);
    }

    void OnRaceEnd(OnRaceEndEvent e)
    {
        // Once done, later race-end events are ignored.
        if (isDone)
            return;

        if(e.state == state)
        {
            isDone = true;
        }

        if(isDone)
        {
            // canJump is true only when this check's jumpTo is -1.
            parent.done(jumpTo == -1);
            Events.instance.Raise(new EventPlayerJumpEvent(jumpTo));
        }

    }
}
