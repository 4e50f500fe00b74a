/*
 * Shows speed and gear, holding the values only as label text; the last Dashboard to run Awake
 * becomes Singleton.
 */
using UnityEngine;

public class Dashboard : MonoBehaviour {

    public static Dashboard Singleton { get; private set; }

    public UILabel labelSpeed;
    public UILabel labelGear;

    public int speed
    {
        // Reading parses the label, so it throws if the text is not an integer.
        get { return int.Parse(labelSpeed.text); }
        set { labelSpeed.text = value.ToString(); }
    }

    public int currentGear
    {
        get { return int.Parse(labelGear.text); }
        set { labelGear.text = value.ToString(); }
    }

    void Awake()
    {
        Singleton = this;
    }

	void Update () {
	}
}
