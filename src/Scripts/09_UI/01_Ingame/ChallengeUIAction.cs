/*
 * Button handler for a RaceChallengeUI. OnClick dispatches on action: accept re-enables the
 * fader's transition UI, starts the challenge's transition and unpauses; cancel hides the UI,
 * cleans up aiEscape, unpauses and resets the fader to SceneStarting.
 */
using UnityEngine;

public class ChallengeUIAction : MonoBehaviour {

	public RaceChallengeUI challengeUI;

	public enum Actions{
		Accept,
		Cancel
	}
	public Actions action = Actions.Accept;
	public void accept()
	{
        SceneFadeInOut fader= (SceneFadeInOut)FindObjectOfType(typeof(SceneFadeInOut));
        if(fader != null && fader.UIShowOnTransition != null)
        {
            foreach(GameObject _go in fader.UIShowOnTransition)
            {
                NGUITools.SetActive(_go,true);
            }
        }

		challengeUI.transitionTrigger.startTransition();
        GameManager.Pause.setState(false, 1f);
	}
	public void cancel()
	{
		challengeUI.hide();
		// aiEscape is optional and is cleaned up only if it is set.
		if(challengeUI.transitionTrigger.aiEscape)
			challengeUI.transitionTrigger.aiEscape.forceCleanup();
		
        GameManager.Pause.setState(false, 1f);
		challengeUI.transitionTrigger._transitionDone = false;
        SceneFadeInOut fader = (SceneFadeInOut)FindObjectOfType(typeof(SceneFadeInOut));
        fader.setState(SceneFadeInOut.State.SceneStarting);
	}

	void OnClick()
	{
		switch(action)
		{
			case Actions.Accept:
				accept();
				break;
			case Actions.Cancel:
				cancel();
				break;
		}
	}
}
