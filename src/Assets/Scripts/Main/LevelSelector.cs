/*
 * Picks a scene from the player's tutorial stage and loads it. Loading is held back until
 * ServerPing reports a usable connection, and a status label is updated in the meantime.
 */
using UnityEngine;

public class LevelSelector : MonoBehaviour {

	[System.Serializable]
	public class KeyValue{
		public int step;
		public string scene;
	}
	public KeyValue[] scenes;
	
	string selectedScene = string.Empty;
	
	public UILabel statusLabel;
	public string noConnection = "NO CONNECTION";
	public string checkingConnection = "CHECKING CONNECTION";
	public string loading = "LOADING";

    AsyncOperation loader;
	void Start () {
		int step = GameManager.Player.tutorialStage;
		
		int lastStep = -1;
		// Entries need ascending steps. The first entry wins if its step equals the stage, or if
		// the stage lies above the previous step and below this one. E.g. steps 0, 5, 10 with
		// stage 3 select the 5 entry.
		foreach(KeyValue k in scenes){
			if(step == k.step || (step > lastStep && step < k.step)){
				selectedScene = k.scene;
				break;
			}
			lastStep = k.step;
		}
		// Stages past the last step fall back to the last entry; an empty array throws here.
		if(selectedScene == string.Empty) selectedScene = scenes[scenes.Length - 1].scene;

        bool isConneted = ServerPing.Singleton.status != ConnectionTesterStatus.Undetermined && ServerPing.Singleton.status != ConnectionTesterStatus.Error;
        if (isConneted)
        {
            statusLabel.text = loading;
        }
        else
        {
            statusLabel.text = (ServerPing.Singleton.status != ConnectionTesterStatus.Error) ? checkingConnection : noConnection;
            ServerPing.Singleton.connectionStatusChanged += Singleton_connectionStatusChanged;
        }

        // With a Pro licence the scene loads in the background but activates only once connected.
        // Otherwise loading waits for the status handler below.
        if (Application.HasProLicense())
        {
            loader = Application.LoadLevelAsync(selectedScene);
            loader.allowSceneActivation = isConneted;
        }
        else if (isConneted)
        {
            GameManager.LoadLevel(selectedScene);
        }
	}

    void Singleton_connectionStatusChanged(ConnectionTesterStatus status)
    {
        // Returns early once activation is allowed or a synchronous load is under way, so a later
        // status change cannot start a second load.
        if ((loader != null && loader.allowSceneActivation) || (loader == null && Application.isLoadingLevel)) return;
        switch (status)
        {
            case ConnectionTesterStatus.Error: statusLabel.text = noConnection; break;
            case ConnectionTesterStatus.Undetermined: statusLabel.text = checkingConnection; break;
            default: statusLabel.text = loading;
                if (loader != null) loader.allowSceneActivation = true;
                else GameManager.LoadLevel(selectedScene);
                break;
        }
    }
}
