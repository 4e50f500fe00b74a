/*
 * Wraps a Unity UI progress bar. The fill amount goes to the foreground image and both texts can
 * be set. isActive maps to the GameObject's own active flag. Setters ignore missing references,
 * and fillAmount reads 0 without a foreground.
 */
using UnityEngine;

public class UI5ProgressBar : MonoBehaviour
{
	public UnityEngine.UI.Image bg;

	public UnityEngine.UI.Image fg;

	public UnityEngine.UI.Text info;

	public UnityEngine.UI.Text progressInfo;

	public float fillAmount
	{
		get
		{
			return fg ? fg.fillAmount : 0f;
		}
		set
		{
			if (fg)
			{
				fg.fillAmount = value;
			}
		}
	}

	public void setProgressInfo(string _txt)
	{
		if (progressInfo)
		{
			progressInfo.text = _txt;
		}
	}

	public void setInfo(string _txt)
	{
		if (info)
		{
			info.text = _txt;
		}
	}

	public bool isActive
	{
		get
		{
			return base.gameObject.activeSelf;
		}
		set
		{
			base.gameObject.SetActive(value);
		}
	}
}
