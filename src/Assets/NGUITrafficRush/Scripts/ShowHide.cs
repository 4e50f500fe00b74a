/*
 * Shows the target only briefly. Start shows it when startEnabled, and a click shows it when
 * clickEnabled, but the next LateUpdate hides it again.
 */
using UnityEngine;

public class ShowHide : MonoBehaviour
{
	public GameObject go;
	private bool hidden;
	public bool startEnabled = true;
    public bool clickEnabled;
	
	void Start ()
	{
		hidden = !startEnabled;
		if (!hidden)
		{
			NGUITools.SetActive(go, true);
		}
	}
	
	void LateUpdate ()
	{
		if (!hidden)
		{
			hidden = true;
			NGUITools.SetActive(go, false);
		}
	}
	
	void OnClick ()
	{
        if (clickEnabled)
        {
		    hidden = false;
		    NGUITools.SetActive(go, true);
        }
	}
}
