/*
 * Name-entry window held as a static singleton. Start hides it and shows it again only when the
 * player has no name set. Show and Hide act through Singleton, so they need Start to have run
 * first.
 */
using UnityEngine;

public class SetNameWindow : MonoBehaviour
{
	public UIPanel panel;
    public UIInput nameInput;

    public static SetNameWindow Singleton
    {
        get;
        private set;
    }

    public static void Hide()
    {
		NGUITools.SetActive(Singleton.gameObject, false);
	}
	
	public static void Show()
    {
		NGUITools.SetActive(Singleton.gameObject, true);
	}
	
	void Start ()
    {
        if (Singleton == null)
        {
			Singleton = this;
		}
        
		panel.alpha = 1f;
        Hide();

        if (!GameManager.Player.nameIsset)
        {
            Show();
        }
	}

    void OnEnable()
    {
        if (PlayerLocalData.Name != string.Empty && PlayerLocalData.Name != "Anonymous")
        {
            nameInput.text = string.Empty;
        }
    }
}
