/*
 * Drives the startup screen, from an age check through connection or expansion-file checks to
 * loading the first game scene. Start is the entry point and is run again by Retry and CheckAge;
 * on Android with isOBBEnabled it polls for the main expansion file and offers a download,
 * otherwise it checks network reachability and then server authentication. switchUI hides every
 * control before showing the ones for the chosen state, and for the two connection-check states it
 * also starts the matching coroutine, so changing state can advance the flow. After the start tap,
 * LoadLevel waits for the "Canvas" resource and then loads scene nextSceneIndex asynchronously.
 */
using System.Collections;
using UnityEngine;
using System;
using System.IO;

using UnityEngine.UI;
using ZalreLia.Utilities;

/// <summary>
/// This is the intial Script of the game, this script takes care of the load before the game in case of the OBB files ( Expansion Files )
/// are enabled.
/// </summary>
public class Main : MonoBehaviour
{
	public enum UIState
	{
		Default , 
		AgeCheck , 
		TapToDownload , 
		TapToLoadScene , 
		TapToRestartGame , 
		CheckingContent, 
		DownloadProgress ,
		Retry , 
		CheckingConnection,
		CheckingInternetConnection,
		CheckingServerConnection,
		ConnectionErrorDialog
	} 


	/// <summary>
	/// When false, or when not running on Android, the expansion-file check is skipped in favour of
	/// the connection checks.
	/// </summary>
	public bool isOBBEnabled = false;

	public UI5ProgressBar progressBar;

	public Button btnStartDwonload;
	public Text txtStartDwonload;

	public Button btnStartGame;
	public Text txtStartGame;

	public Button btnRestartGame;
	public Text txtRestartGame;

	public Button btnRetryGame;
	public Text txtRetryGame;

	public Text txtInfo;
	public Text txtCheckingContent;

	public ConnectionErrorDialog errorDialog;

	public GameObject ageCheckPanel;


	/// <summary>
	/// Folder returned by GooglePlayDownloader; it stays null when no storage folder was found.
	/// </summary>
	string expPath;
	string logtxt;
	bool alreadyLogged;
	/// <summary>
	/// Set when a download begins so repeated taps do not send a second request; IE_CheckConnection
	/// clears it once the network is reachable.
	/// </summary>
	bool downloadStarted = false;
	bool loadStarted = false;
	/// <summary>
	/// Path of the main expansion file once found; checkContent stops polling as soon as it is set.
	/// </summary>
	string mainPath;
	string patchPath;


	/// <summary>
	/// The download text.
	/// </summary>
	public string downloadText = "The game needs to download approximately 230MB of game content. WIFI connection recommended.";
	
	/// <summary>
	/// The download completed text.
	/// </summary>
	public string downloadCompletedText = "Download Completed!!";
	public string internetConnectionCheckingText = "Checking your internet connection, please wait.";
	public string serverConnectionCheckingText = "Checking server connection, please wait.";
	/// <summary>
	/// Where the expansion file is downloaded from ({0} version, {1} package).
	/// </summary>
	public string downloadServerUrl = "https://downloads.example/main.{0}.{1}.obb?dl=1";

	/// <summary>
	/// Reftery this loader to try agian to load the game after connection error occured.
	/// </summary>
	public void Retry()
	{
		Start ();
	}

	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start()
	{
		
		progressBar.isActive = false;
		// The age check comes first; CheckAge re-enters Start, which passes this point only after
		// Terms reports the check done.
		if (Terms.AgeIsChecked == false) 
		{
			ShowAgeCheckDialog ();
			return;
		}
		if (GooglePlayDownloader.RunningOnAndroid () == false || isOBBEnabled == false) {
			switchUI (UIState.CheckingInternetConnection);
			if(isOBBEnabled == true)
			{
				txtInfo.text = "Downloader only works on Android device!";
			}
			else
			{
				txtInfo.text = "...";
			}
		} else {
			StartCoroutine (checkContent ());	
		}
	}


	/// <summary>
	/// Switchs the user interface.
	/// </summary>
	/// <param name="_uiState">User interface state.</param>
	void switchUI(UIState _uiState)
	{
		btnStartDwonload.gameObject.SetActive (false);
		btnStartGame.gameObject.SetActive (false);
		btnRestartGame.gameObject.SetActive (false);
		txtCheckingContent.gameObject.SetActive (false);
		btnRetryGame.gameObject.SetActive (false);
		ageCheckPanel.SetActive (false);
		// Every control is reset first, so only the elements of the new state remain visible.
		errorDialog.isActive = false;
		switch(_uiState)
		{
		case UIState.Default:
			break;
		case UIState.TapToDownload:
			btnStartDwonload.gameObject.SetActive(true);
			txtStartDwonload.text = "TAP TO DOWNLOAD";
			this.txtInfo.text = downloadText;
			break;
		case UIState.TapToLoadScene:
			btnStartGame.gameObject.SetActive(true);
			txtStartGame.text = "START";
			this.txtInfo.text = "...";
			break;
		case UIState.TapToRestartGame:
			btnRestartGame.gameObject.SetActive(true);
			txtStartGame.text = "TAP To Restart";
			this.txtInfo.text = "CLOSE and RESTART the app to finish the installation";
			break;
		case UIState.CheckingContent:
			txtCheckingContent.gameObject.SetActive(true);
			break;
		case UIState.DownloadProgress:
			break;
		case UIState.Retry:
			btnRetryGame.gameObject.SetActive(true);
			txtInfo.text = "Check your connection and try again.";
			break;
		case UIState.CheckingConnection:
			txtCheckingContent.gameObject.SetActive(true);
			this.txtCheckingContent.text = "Checking Connection";
			break;
		case UIState.AgeCheck:
			ageCheckPanel.SetActive(true);
			break;
		case UIState.CheckingInternetConnection:
			// These two states start coroutines instead of showing controls; each coroutine ends
			// by switching to the next state.
			StartCoroutine(IE_CheckInternetConnection());
			break;
		case UIState.CheckingServerConnection:
			StartCoroutine(IE_CheckServerConnection());
			break;
			case UIState.ConnectionErrorDialog:
			errorDialog.isActive = true;
			break;
		}
	}

	/// <summary>
	/// Restart the app.
	/// </summary>
	public void restart()
	{

		this.GetComponent<UnityRestarter>().restart();
	}

	/// <summary>
	/// Shows the age checkDialog.
	/// </summary>
	public void ShowAgeCheckDialog()
	{
		switchUI (UIState.AgeCheck);
	}

	/// <summary>
	/// Checks the age.
	/// </summary>
	public void CheckAge()
	{
		Start ();
	}

	IEnumerator IE_CheckInternetConnection()
	{
		// Up to 10 polls, each waiting 30 frames; the text shows 1 to 4 dots, cycling with c % 4.
		string strLoadFeedback = internetConnectionCheckingText + "{0}";
		for (int c = 0; c < 10; c++) {

			if (NotReachable) {
				for(int i = 0; i < 30; i ++)
					yield return new WaitForEndOfFrame();
			} else {
				break;
			}
			string strLoad = ".";
			for (int a = 0; a < c % 4; a ++) {
				strLoad += ".";
			}
			this.txtInfo.text = string.Format (strLoadFeedback , "\n" + strLoad);
		}

		if(NotReachable)
		{
			// Without a network, a player already authenticated locally may still load the game;
			// anyone else gets the error dialog.
			if (PlayerLocalData.IsPlayerAuthenticated) {
				switchUI(UIState.TapToLoadScene);
				yield break;
			}
			errorDialog.setText("Please check your internet connection and try again.");
			switchUI(UIState.ConnectionErrorDialog);
		}
		else
		{
			switchUI(UIState.CheckingServerConnection);
		}
	}

	 IEnumerator IE_CheckServerConnection()
	{
		AzureUserAuthentication auth = FindObjectOfType (typeof(AzureUserAuthentication)) as AzureUserAuthentication;
		// Cleared before Authenticate so a success from an earlier attempt is not counted.
		auth.isAuthenticationSucceed = false;
		auth.Authenticate ();
		string strLoadFeedback = serverConnectionCheckingText + "{0}";
		// Polls up to 40 times, 30 frames apart, for the authentication flag.
		for (int c = 0; c < 40; c++) {
			
			if (auth.isAuthenticationSucceed ==false) {
				for(int i = 0; i < 30; i ++)
					yield return new WaitForEndOfFrame();
			} else {
				break;
			}
			string strLoad = ".";
			for (int a = 0; a < c % 4; a ++) {
				strLoad += ".";
			}
			this.txtInfo.text = string.Format (strLoadFeedback , "\n" + strLoad);
		}
		
		if (auth.isAuthenticationSucceed == false) {
			if (PlayerLocalData.IsPlayerAuthenticated) {
				switchUI(UIState.TapToLoadScene);
				yield break;
			}

			errorDialog.setText("Server connection failed, please try again later.");
			switchUI(UIState.ConnectionErrorDialog);
		} else {
			switchUI(UIState.TapToLoadScene);
		}
	}

	/// <summary>
	/// Build index of the scene that LoadAsync loads.
	/// </summary>
	int nextSceneIndex = 1;

	IEnumerator checkContent()
	{
		switchUI (UIState.CheckingContent);
		this.txtInfo.text = "...";
		int skipIndex = 0;
		int skipCount = 100;
		// Polls once per frame, for up to 100 frames, until the main expansion file path is found.
		while (mainPath == null && skipIndex < skipCount) 
		{

			expPath = GooglePlayDownloader.GetExpansionFilePath();
			if(expPath != null){
				mainPath  = GooglePlayDownloader.GetMainOBBPath(expPath);
			}
			string txt = "Checking content";
			for(int a = 0 ;  a < skipIndex % 4 ; a ++)
			{
				txt += ".";
			}
			this.txtCheckingContent.text = txt;
			skipIndex ++;
			yield return new WaitForEndOfFrame();
		}
		this.txtCheckingContent.gameObject.SetActive (false);
		// With no storage folder only a message is shown and no button is enabled.
		if (expPath == null) {
			this.txtInfo.text = "External storage is not available!";
		} else{
			if(mainPath == null)
			{
				switchUI(UIState.TapToDownload);
			}
			else
			{
				switchUI(UIState.TapToLoadScene);
			}
		} 
	}
	
	/// <summary>
	/// Fills downloadServerUrl with version then package; off Android or with OBB disabled it keeps
	/// the fixed version 22 and the built-in package name.
	/// </summary>
	private string URL_Download_Server {
		get {
			string p = "com.dorvira.racingwars";
			int v = 22;
			if(GooglePlayDownloader.RunningOnAndroid () == false || isOBBEnabled == false)
			{
			}
			else
			{
				GooglePlayDownloader.populateOBBData();
				p =  GooglePlayDownloader.obb_package;
				v =  GooglePlayDownloader.obb_version;
			}

			string exp = string.Format(downloadServerUrl , v , p);
			return exp;
		}
	}

	/// <summary>
	/// Target file for the download, "&lt;expPath&gt;/main.&lt;version&gt;.&lt;package&gt;.obb",
	/// using the same version and package rules as the download URL.
	/// </summary>
	private string OBB_Path {
		get {

			string p = "com.dorvira.racingwars";
			int v = 22;
			if(GooglePlayDownloader.RunningOnAndroid () == false || isOBBEnabled == false)
			{
			}
			else
			{
				GooglePlayDownloader.populateOBBData();
				p =  GooglePlayDownloader.obb_package;
				v =  GooglePlayDownloader.obb_version;
			}

			string exp = string.Format("{0}/main.{1}.{2}.obb", expPath, v, p);
			return exp;
		}
	}

	private string URL_Google_Server {
		get {
			if(mainPath == string.Empty)
			{
				return mainPath;
			}
			// File URL of the found main expansion file, unless the path is empty.
			return "file://" + mainPath;
			
		}
	}

	protected IEnumerator download()
	{
		switchUI(UIState.DownloadProgress);
		progressBar.isActive = true;
		progressBar.setProgressInfo("0%");
		progressBar.fillAmount = 0;
		txtInfo.gameObject.SetActive(false);
		if (!downloadStarted)
		{
			
			downloadStarted = true;
			string uri = URL_Download_Server;
			Debug.Log("downloading " + uri);
			
			WWW www = new WWW( uri );
			
			float progress = 0.0f;
			
			// Ends when progress reaches 100 percent or the network drops; the yield on www below
			// then waits for the request to finish.
			while (progress != 100.0f && !NotReachable)
			{
				progress = www.progress*100;
				progressBar.setProgressInfo(Mathf.FloorToInt(progress) + "%");
				progressBar.fillAmount = progress * 0.01f;
				txtInfo.text = "Downloading..." + progress + "%";
				yield return null;
			}
			
			Debug.Log(progress);
			if(NotReachable == false)
			{
				
				yield return www;
			}
			progressBar.isActive = false;
			txtInfo.gameObject.SetActive(true);
			this.txtInfo.text = "...";
			// A request error or lost network leads to the Retry state; downloadStarted stays set,
			// so a new download needs IE_CheckConnection to clear it first.
			if (www.error != null)
			{
				Debug.LogError("wwww error " + www.error);
				switchUI(UIState.Retry);
				www.Dispose();
			}
			else if(NotReachable)
			{
				switchUI(UIState.Retry);
				www.Dispose();
			}
			else{
				try{
					// A failed write also leads to Retry instead of completion.
					File.WriteAllBytes(OBB_Path , www.bytes);
				}catch(System.Exception e)
				{
					Debug.LogError("Exception: " + e.Message);
					switchUI(UIState.Retry);
					www.Dispose();
					yield break;
				}
				Debug.Log("WriteAllBytes");
				if(www != null && www.assetBundle != null )
				{
					Debug.Log("assetBundle.Unload");
					www.assetBundle.Unload(false);
				}
					
				if(www != null)
				{
					Debug.Log("Dispose");
					www.Dispose();
				}
				
				www = null;
				Debug.Log("UnloadUnusedAssets");
				Resources.UnloadUnusedAssets ();
				Debug.Log("OnDownloadCompleted");
				// www is null at this point; OnDownloadCompleted does not use its argument.
				OnDownloadCompleted(www);

			}
			
		}
		
	}

	/// <summary>
	/// Checks the connection, this is used by load buttons.
	/// </summary>
	public void checkConnection()
	{
		switchUI(UIState.CheckingConnection);
		StartCoroutine(IE_CheckConnection());
	
	}

	/// <summary>
	/// This is used by "checkConnection()" and it's a coroutine which checks the connection when the user press a button.
	/// </summary>
	/// <returns>The check connection.</returns>
	IEnumerator IE_CheckConnection()
	{

		string strLoadFeedback = "{0}";
		// Waits 3 seconds in total, as 10 steps of 0.3 seconds, updating the dots, before checking
		// reachability once.
		for (int c = 0; c < 10; c++) {
			
			yield return new WaitForSeconds(0.3f);
			string strLoad = ".";
			for (int a = 0; a < c % 4; a ++) {
				strLoad += ".";
			}
			this.txtInfo.text = string.Format (strLoadFeedback , strLoad);
		}
		
		if (NotReachable) 
		{
			switchUI(UIState.Retry);
		} 
		else 
		{
			switchUI(UIState.TapToDownload);
			downloadStarted = false;
		}
	}

	/// <summary>
	/// True when Util.IsNetworkAvailable reports no network; used by every connection check and by
	/// the download loop.
	/// </summary>
	private bool NotReachable {
		get {
			return Util.IsNetworkAvailable () == false;
		}
	}

	public void LoadLevel()
	{
			btnStartDwonload.gameObject.SetActive (false);
			btnStartGame.gameObject.SetActive (false);
			txtInfo.text = "Loading...";
			StartCoroutine(CoroutineLoadLevel());
		
	}

	private bool isResourceLoaded = false;
	
	/**
	 * This coroutine make sure all necessary resources are loaded before starting the game.
	 */
	IEnumerator CoroutineLoadLevel()
	{
		// Waits for the resource; if it is absent, restart() is called and the check repeats, and
		// if it still fails the current scene is loaded again through GameManager.
		yield return StartCoroutine(IE_CheckResource(0.3f));
		if(isResourceLoaded == false)
		{
			restart();
			yield return StartCoroutine(IE_CheckResource(0.5f));
			if(isResourceLoaded == false)
			{
				GameManager.LoadLevel(Application.loadedLevelName);
			}
			else
			{
				StartCoroutine(LoadAsync());
			}
		}
		else
		{
			StartCoroutine(LoadAsync());
		}
	}
	
	
	
	void OnDownloadCompleted(WWW www)
	{
		// SystemInfo.systemMemorySize is in megabytes, so devices under 1000 MB are sent to the
		// restart prompt instead of straight to loading.
		if(SystemInfo.systemMemorySize < 1000)
		{
			switchUI(UIState.TapToRestartGame);
		}
		else
		{
			switchUI(UIState.TapToLoadScene);
			txtInfo.text = downloadCompletedText;
		}
	}

	IEnumerator IE_CheckResource(float bufferTime = 0.3f)
	{

		isResourceLoaded = false;
		bool isDone = false;
		int intLoadFeedback = 0;
		string strLoadFeedback = "{0}";
		
		// Gives up after 200 frames, leaving isResourceLoaded false.
		int skipCount = 200;
		while(!isDone)
		{
			yield return new WaitForEndOfFrame();
			intLoadFeedback ++;
			string strLoad = ".";
			// intLoadFeedback runs 1, 2, 3 and then resets to 0, so the text cycles through 2, 3
			// and 4 dots.
			for (int a = 0; a < intLoadFeedback; a ++) {
				strLoad += ".";
			}
			if(intLoadFeedback > 2)
				intLoadFeedback = 0;
			this.txtInfo.text = string.Format (strLoadFeedback , strLoad);
			
			if(Resources.Load("Canvas") != null)
			{
				isResourceLoaded = true;
				isDone = true;
			}
			skipCount --;
			if(skipCount <= 0)
			{
				isDone = true;
			}
		} 
		
		
	}
	
	void debugPath() {
		Debug.Log("streamingAssetsPath: " + Application.streamingAssetsPath);
		Debug.Log("streamedBytes: " + Application.streamedBytes);
		Debug.Log("dataPath: " + Application.dataPath);
		Debug.Log("persistentDataPath: " + Application.persistentDataPath);
	}

    /// <summary>
    /// Loads the next game scene.
    /// </summary>
    /// <returns>The async.</returns>
    IEnumerator LoadAsync()
    {
		progressBar.setInfo("LOADING USER DATA...");
		progressBar.isActive = true;
		progressBar.setProgressInfo("0%");
		progressBar.fillAmount = 0;
		AsyncOperation op = 	Application.LoadLevelAsync(nextSceneIndex);
		float progress = 0.0f;
	
		
		// Treats progress 0.9 as finished, then shows 100 percent.
		while (op.progress < 0.9f)
		{
			progress = op.progress * 100;
			progressBar.setProgressInfo(Mathf.FloorToInt(progress) + "%");
			progressBar.fillAmount = progress * 0.01f;;
			yield return null;
		}
		progress = 100;
		progressBar.setProgressInfo(progress + "%");
		progressBar.fillAmount = 1;
		yield return new WaitForEndOfFrame();
		

	}

	/// <summary>
	/// Starts the downloading.
	/// </summary>
	public void startDownloading()
	{
		// Called from the download button; download always resets the progress display, but it
		// sends a request only while downloadStarted is clear.
		StartCoroutine(download());
	}

}
