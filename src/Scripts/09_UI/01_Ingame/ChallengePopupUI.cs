/*
 * Drives a single pop-up that offers a police or rival challenge. The static properties forward to
 * the instance that Awake stores in Singleton, so uiType and transitionTrigger work only after
 * that Awake has run. Setting uiType repaints the label, sprite tints and textures, and shows
 * rivalConfirm only for rivals. transitionTrigger must be assigned before startRace or optOut,
 * because both read it. startRace hands off to the trigger's scene load, while optOut respawns the
 * player and returns the fader to its starting state.
 */
using UnityEngine;

public class ChallengePopupUI : MonoBehaviour {
    [System.Serializable]
    public class UI
    {
        public UILabel label;
        public UISprite topSprite;
        public UISprite bottomSprite;
        public UITexture topTexture;
        public UITexture bottomTexture;
        public GameObject rivalConfirm;
    }
	public enum Type
	{
		PoliceChallenge,
		RivalChallenge,
	}
	private Type type;
	public static Type uiType
	{
		get{return Singleton.type;}
		// The type is stored first so that Update sees it, then that type's Settings and texture
		// are copied into both the top and bottom halves.
		set{
			Singleton.type = value;
			
			switch(Singleton.type)
			{
			case Type.PoliceChallenge:
				Singleton.ui.label.text = Singleton.policeSettings.text;
				Singleton.ui.topSprite.color = Singleton.policeSettings.color;
				Singleton.ui.bottomSprite.color = Singleton.policeSettings.color;
				Singleton.ui.topTexture.mainTexture = Singleton.ut.policeTexture;
				Singleton.ui.bottomTexture.mainTexture = Singleton.ut.policeTexture;
				
                NGUITools.SetActive(Singleton.ui.rivalConfirm, false);
				break;
			case Type.RivalChallenge:
				Singleton.ui.label.text = Singleton.rivalSettings.text;
				Singleton.ui.topSprite.color = Singleton.rivalSettings.color;
				Singleton.ui.bottomSprite.color = Singleton.rivalSettings.color;
				Singleton.ui.topTexture.mainTexture = Singleton.ut.rivalTexture;
				Singleton.ui.bottomTexture.mainTexture = Singleton.ut.rivalTexture;

                NGUITools.SetActive(Singleton.ui.rivalConfirm, true);
				break;
			}
		}
	}
    [System.Serializable]
    public class Settings
    {
        public string text;
        public Color color;
    }

	private TransitionTrigger transTrigger;
	public static TransitionTrigger transitionTrigger{get{return Singleton.transTrigger;} set{Singleton.transTrigger = value;}}

	public UI ui = new UI();

    [System.Serializable]
    public class UsedTextures
    {
        public Texture policeTexture;
        public Texture rivalTexture;
    }
	public UsedTextures ut = new UsedTextures();

	public Settings policeSettings = new Settings();
	public Settings rivalSettings = new Settings();

    public static ChallengePopupUI Singleton { get; private set; }

	public void startRace()
	{
        // The objects listed in the fader's UIShowOnTransition are re-enabled first; if there is
        // no fader or no list, this step is skipped.
        SceneFadeInOut fader = (SceneFadeInOut)FindObjectOfType(typeof(SceneFadeInOut));
        if(fader != null && fader.UIShowOnTransition != null)
        {
            foreach(GameObject _go in fader.UIShowOnTransition)
            {
                NGUITools.SetActive(_go,true);
            }
        }

        NGUITools.SetActive(this.gameObject, false);
        // Setting switching stops Update from restarting the fade to black on every frame while
        // the scene loads.
        switching = true;

		transTrigger.loadScene();

        GameManager.Pause.setState(false, 1f);
	}

	public void optOut()
	{
		// optOut expects a Player object in the scene.
		Player thePlayer = (Player)FindObjectOfType(typeof(Player));
        thePlayer.respawnPlayer(true);
		// aiEscape is optional and is cleaned up only when the trigger has one.
		if(transTrigger.aiEscape)
			transTrigger.aiEscape.forceCleanup();

        NGUITools.SetActive(this.gameObject, false);
        GameManager.Pause.setState(false, 1f);
		transitionTrigger._transitionDone = false;
        SceneFadeInOut fader = (SceneFadeInOut)FindObjectOfType(typeof(SceneFadeInOut));
        fader.setState(SceneFadeInOut.State.SceneStarting);
	}

    private bool switching = false;
	private void Update()
	{
		// While no race is starting and the type is RivalChallenge, every frame looks up the
		// fader, sets its state to None and calls FadeToBlack again; police challenges skip this.
		if(!switching)
        {
            switch(Singleton.type)
            {
                case Type.RivalChallenge:
                    SceneFadeInOut fader= (SceneFadeInOut)FindObjectOfType(typeof(SceneFadeInOut));
                    fader.setState(SceneFadeInOut.State.None);
                    fader.FadeToBlack();
                    break;
            }
        }
	}

    private void Awake()
    {
        Singleton = this;
    }
}
