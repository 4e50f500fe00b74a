/*
 * Shows achieved stars over total stars, for example 12/45. Start does the first refresh and
 * clears ignoreFirstEnable, so the OnEnable that runs before Start is skipped and later re-enables
 * refresh.
 */
using UnityEngine;
using ZalreLia.Utilities;

public class UIStarsInfoBar : MonoBehaviour {
	public UILabel lb_value;
    public string format = "{0}/{1}";    
    private bool ignoreFirstEnable = true;

    private void Start ()
    {
        refresh ();
        ignoreFirstEnable = false;
    }

    private void OnEnable ()
    {
        if (!ignoreFirstEnable) {
            refresh ();
        }
    }

    private void refresh ()
    {
		lb_value.text = string.Format (format, StarManager.Singleton.getTotalAchievedStars (), StarManager.Singleton.getStarCount ());
    }
}
