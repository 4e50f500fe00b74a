/*
 * Event payload classes for the Events bus: car destroyed and cleanup notices, an AI escaper
 * reaching its destination, and a timer timeout. Each has an empty constructor and, where it
 * carries data, one that fills the fields.
 */
using UnityEngine;

public class CarDestroyedEvent : GameEvent
{
    public GameObject destroyedObject;

    public GameObject destroyedByObject;

    public CarDestroyedEvent()
    {
    }
    /// <summary>
    /// destroyedByObject defaults to null when not given.
    /// </summary>
    public CarDestroyedEvent(GameObject destroyedObject, GameObject destroyedByObject = null)
    {
        this.destroyedObject = destroyedObject;
        this.destroyedByObject = destroyedByObject;
    }
}

public class CarCleanUpEvent : GameEvent
{
    public GameObject currentObject;

    public CarCleanUpEvent()
    {
    }
    public CarCleanUpEvent(GameObject currentObject)
    {
        this.currentObject = currentObject;
    }
}
public class EscaperRichedDestinationEvent : GameEvent
{
    public AIEscape escaper;

    public EscaperRichedDestinationEvent()
    {
    }

    public EscaperRichedDestinationEvent(AIEscape escaper)
    {
        this.escaper = escaper;
    }
}
public class TimerTimeoutEvent : GameEvent
{
    public TimerTimeoutEvent() 
    {
    }
}
