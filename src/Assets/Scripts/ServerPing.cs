/*
 * Watches network connectivity and reacts by showing an error notification, pausing the game and
 * changing scenes. A coroutine calls Network.TestConnection every frame and raises
 * connectionStatusChanged whenever the result differs from the one last reported. Update turns the
 * current status into IsPingDone events, which Start wires to pingChacked. pingChacked shows or
 * fades the notification and toggles the pause. Update fades to the no-connection scene and
 * pingChacked fades to the connection scene, and each then disables this component; the static
 * isConnected carries the state between them.
 */
using UnityEngine;
using System.Collections;

public class ServerPing : MonoBehaviour {

    public static ServerPing Singleton { get; private set; }
    public Camera _UICamera;
    public GameObject notificationUIPrefab;
    public string goToSceneByNoConnection = "No_Connection";
    public string goToSceneByConnection = "garage";
    public string bigNotyText = "Connection Error";
    public string smallNotyText = "A connection failure has occurred!";
    public float checkDelay = 1f;
    public string ipAddress = "203.0.113.10";
    public bool loadNoConnectionScene = true;
    public ConnectionTesterStatus status = ConnectionTesterStatus.Undetermined;
    /// <summary>
    /// Holds the last status passed to connectionStatusChanged, so a change is reported only once.
    /// </summary>
    ConnectionTesterStatus status2 = ConnectionTesterStatus.Undetermined;

    public delegate void PingEvent(bool statusOk );
    public event PingEvent IsPingDone;
    public delegate void ConnectionStatusEvent(ConnectionTesterStatus status);
    public event ConnectionStatusEvent connectionStatusChanged;

    Ping _serverPing;
    NotificationUI _notificationUI;
    SceneFadeInOut _sceneFader;
    public static bool isConnected = true;
    /// <summary>
    /// Counts consecutive Error frames, so a single failed test does not report a lost connection.
    /// </summary>
    int skipped = 0;

    void Awake()
    {
        Singleton = this;
    }

    // Use this for initialization
    void Start()
    {
        MasterServer.ipAddress = ipAddress;
        if (notificationUIPrefab && _UICamera)
        {
            GameObject nui = Instantiate(notificationUIPrefab, _UICamera.transform.position, _UICamera.transform.rotation) as GameObject;
            _notificationUI = nui.GetComponent<NotificationUI>();
            _notificationUI.transform.parent = _UICamera.transform;
            _notificationUI.transform.localScale = Vector3.one;
            _notificationUI.gameObject.SetActive(false);
        }

        _sceneFader = (SceneFadeInOut)FindObjectOfType(typeof(SceneFadeInOut));

        // Entering the no-connection scene shows the error notification at full opacity straight
        // away, rather than waiting for a failed check.
        if (loadNoConnectionScene && !_notificationUI.isActive && Application.loadedLevelName == goToSceneByNoConnection)
        {
            _notificationUI.show(bigNotyText, smallNotyText, "error",false);
            _notificationUI.setAlpha(1f);
        }

        IsPingDone += new PingEvent(pingChacked);

        StartCoroutine(checkCR());
    }

    IEnumerator checkCR()
    {
        while (true)
        {
            if (status != status2)
            {
                if (connectionStatusChanged != null)
                    connectionStatusChanged(status);
                status2 = status;
            }
            // The argument is true whenever a result other than Undetermined is already held,
            // which asks Unity to run a fresh test instead of returning the stored one.
            status = Network.TestConnection(status != ConnectionTesterStatus.Undetermined || (status == ConnectionTesterStatus.Error && status == status2));
            yield return null;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (status == ConnectionTesterStatus.Error)
        {
            // IsPingDone(false) fires on the seventh consecutive Error frame, as skipped climbs
            // from 0 to 6, and then every seventh frame while the error lasts. Any other status
            // resets the count and fires IsPingDone(true) every frame.
            if (skipped > 5)
            {
                skipped = 0;
                if (IsPingDone != null)
                    IsPingDone(false);
            }
            else
                skipped++;
        }
        else
        {
            skipped = 0;
            if (IsPingDone != null)
                IsPingDone(true);
        }

        // Once the notification is displayed with currentTime at zero outside the no-connection
        // scene, the fader is sent there and this component disables itself so the switch is not
        // triggered again.
        if (loadNoConnectionScene && _notificationUI.isActive &&
            Application.loadedLevelName != goToSceneByNoConnection && _notificationUI.state == NotificationUI.State.Display && _notificationUI.currentTime == 0f)
        {
            _sceneFader.toScene = goToSceneByNoConnection;
            _sceneFader.setState(SceneFadeInOut.State.SceneEnding);
            this.enabled = false;
        }
    }

    void reset()
    {

    }

    void pingChacked( bool statusOk )
    {
        // With loadNoConnectionScene off, results are ignored entirely and isConnected is left
        // unchanged.
        if (!loadNoConnectionScene)
            return;

        if (!statusOk)
        {
            Debug.LogError("No Connection with Server");

            // The notification and the pause are set only once; while either is already in effect,
            // a failure just clears isConnected.
            if (!_notificationUI.isActive && Application.loadedLevelName != goToSceneByNoConnection)
            {
                _notificationUI.show(bigNotyText, smallNotyText, "error",false);
                if (!GameManager.Pause.getState())
                    GameManager.Pause.setState(true, 2f);
            }
            isConnected = false;
        }
        else
        {
            // A recovery while the notification is up fades it out and lifts the pause, without
            // changing scene.
            if (_notificationUI.isActive && _notificationUI.state != NotificationUI.State.None)
            {
                _notificationUI.state = NotificationUI.State.FadeOut;
                if (GameManager.Pause.getState())
                    GameManager.Pause.setState(false, 2f);
            }
            else if (!_notificationUI.isActive && Application.loadedLevelName != goToSceneByConnection && !isConnected)
            {
                // With no notification showing, a recovery after a recorded disconnect, away from
                // the connection scene, fades to goToSceneByConnection.
                isConnected = true;
                _sceneFader.toScene = goToSceneByConnection;
                _sceneFader.setState(SceneFadeInOut.State.SceneEnding);
                this.enabled = false;
            }
        }
    }
}
