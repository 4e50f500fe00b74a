/*
 * Reacts to detected cheating by blocking the player. It starts a block-duration timer, shows the
 * speed hack dialog, and marks the player as blocked both locally and through a server request.
 * Start repeats the timer and dialog for a player already marked blocked in PlayerLocalData.
 */
using UnityEngine;
using Newtonsoft.Json;
using RestSharp;

public class AntiCheatManager : MonoBehaviour {

    bool speedHackDetected = false;
    bool obscuredTypeCheatDetected = false;
    bool wallHackCheatDetected = false;

    public UIShowDialogEvent speedHackDialog;
    public UIShowDialogEvent obscuredTypeCheatDialog;
    public UIShowDialogEvent wallHackCheatDialog;

    private static UnbiasedTimer _timer = null;

    void Start()
    {
        if (PlayerLocalData.isPlayerBlocked)
        {
            // The timer is started only if it is not already running, so a block timer carried
            // over from an earlier session keeps its remaining time.
            if (!timer.isActive) {timer.start();}
            Events.instance.Raise(speedHackDialog);
        }
    }

    void block(){
        
        if (!timer.isActive) {timer.start();}
        Events.instance.Raise(speedHackDialog);

        BlockUser();
    }

    /// <summary>
    /// Static and cached, so all instances share one timer, looked up by key on first access.
    /// </summary>
    public static UnbiasedTimer timer { get { if (_timer == null) _timer = UnbiasedTimerManager.Singleton.getTimerByKey("block_player_duration"); return _timer; } }

    public void BlockUser()
    {
        // Set before the server call, so the local block holds whether or not the request
        // succeeds.
        PlayerLocalData.isPlayerBlocked = true;
        AzureWebAppApiManager.Singleton.BlockUser(PlayerLocalData.UniqueIdentifier, OutputBlockUser<WAPlayerData>);
    }

    private void OutputBlockUser<T>(T data, string error)
    {
        Debug.Log("OutputBlockUser: " + JsonConvert.SerializeObject(data));
    }

	public void OnSpeedHackDetected() {
		speedHackDetected = true;
		Debug.LogError("Speed hack Detected!");
        // Both detection handlers go through block, which always shows the speed hack dialog.
        block();
	}

    public void OnObscuredTypeCheatingDetected()
    {
        obscuredTypeCheatDetected = true;
        Debug.LogError("Obscured Vars Cheating Detected!");
        block();
    }
}
