/*
 * Shows a bar by setting the foreground's x scale to the value clamped to 0–1, so 1.7 gives full
 * width. The bg and fg visibility is set once at start.
 */
using UnityEngine;

public class TimerBar : MonoBehaviour {

    public Transform bg;
    public Transform fg;
    public bool show = true;
    float perCent = 0;

	// Use this for initialization
	void Start () {
        bg.gameObject.SetActive(show);
        fg.gameObject.SetActive(show);
	}

    public void setValue(float _value)
    {
        perCent = Mathf.Clamp(_value, 0, 1);
        if (fg)
        {
            fg.localScale = new Vector3(perCent, fg.localScale.y, fg.localScale.z);
        }
    }
}
