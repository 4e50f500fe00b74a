/*
 * Shows the whole minutes left until a deadline set minutes after Start.
 */
using UnityEngine;

public class CountdownLabel : MonoBehaviour
{
    public UILabel label;
    public int minutes = 45;
    System.DateTime ts;

    void Start()
    {
        ts = System.DateTime.Now.AddMinutes(minutes);
    }

    void Update()
    {
        if(label.gameObject.activeInHierarchy)
        {
            System.TimeSpan span = ts - System.DateTime.Now;
            // The cast truncates, so 44.9 minutes shows as 44m; after the deadline the count turns
            // negative.
            label.text = ((int)span.TotalMinutes).ToString()  + "m";
        }
    }
}
