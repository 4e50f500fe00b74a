/*
 * Raises a ShowOnlineActivityEvent at random intervals, each pairing a random activity with a
 * random event text. Start schedules the first one after startDelay seconds. Each run schedules
 * the next with a delay between minDelayToNextActivity and maxDelayToNextActivity, so the chain
 * continues until the component's coroutines stop.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[Serializable]
public class OnlineActivityNotification
{
    public OnlineActivity activity;
    public OnlineActivityEvent activityEvent;

    public string getFormatedDescription()
    {
        // Minutes until the activity date, truncated; for example, 12.7 minutes ahead gives 12. In
        // the description, {0} is the name, {1} a line break and {2} these minutes.
        int minutes = (int)(activity.date - DateTime.Now).TotalMinutes;

        return string.Format(activityEvent.description, activity.name, Environment.NewLine, minutes);
    }
}

[Serializable]
public class OnlineActivity
{
    public int eventID;
    public string name = "[Name]";
    public Texture2D Image;
    public DateTime date;


}

[Serializable]
public class OnlineActivityEvent
{
    public string description = "{0} description {1}";

    public string getFormatedDescription()
    {
        return string.Format(description);
    }
}

public class OnlineActivityManager : MonoBehaviour
{
    public List<OnlineActivityEvent> onlineActivityEvents = new List<OnlineActivityEvent>();
    public List<OnlineActivity> onlineActivitys = new List<OnlineActivity>();

    public float startDelay = 1;
    public float minDelayToNextActivity = 10;
    public float maxDelayToNextActivity = 20;

    public float minMinutes = 1;
    public float maxMinutes = 20;


    // Use this for initialization
    void Start ()
    {
        StartCoroutine(IE_ShowNextActivity(startDelay));
    }
	
    void showNextActivity()
    {
        StartCoroutine(IE_ShowNextActivity(UnityEngine.Random.Range(minDelayToNextActivity, maxDelayToNextActivity)));
    }

    System.Collections.IEnumerator IE_ShowNextActivity(float _time)
    {
        yield return new WaitForSeconds(_time);

        OnlineActivityNotification notification = new OnlineActivityNotification();
        // Both lists must be non-empty. The chosen activity is the list entry itself, so setting
        // its date changes the stored activity.
        notification.activity = onlineActivitys[UnityEngine.Random.Range(0, onlineActivitys.Count)];
        notification.activity.date = DateTime.Now.AddMinutes(UnityEngine.Random.Range(minMinutes, maxMinutes));

        notification.activityEvent = onlineActivityEvents[UnityEngine.Random.Range(0, onlineActivityEvents.Count)];

        Events.instance.Raise(new ShowOnlineActivityEvent(notification));

        showNextActivity();
    }
}
