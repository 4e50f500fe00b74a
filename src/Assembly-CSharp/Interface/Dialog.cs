/*
 * Drives one NGUI popup dialog that answers UIShowDialogEvent messages carrying its ID. show fills
 * labels, buttons and content from the event and starts a fade-in; hide turns off input and starts
 * a fade-out; Update advances the fade along the chosen curve using pause-aware real time. Start
 * registers the dialog with DialogManager and, unless show has already run, snaps it to hidden.
 * Button clicks raise UIDialogActionEvent, may load a scene or redirect to a page, run the
 * supplied callbacks and can hide after a delay. A few frames after show, depth is reordered
 * through DialogManager and a per-widget offset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Dialog : MonoBehaviour
{
	public delegate void OnSetDataDelegate(Dictionary<string, object> data);

	public UIPanel panel;

	public string ID;

	[HideInInspector]
	public string senderID;

	/// <summary>
	/// Page to redirect to on Go; may be empty.
	/// </summary>
	private string goToPage = string.Empty;

	public UIPanel[] morePanels;

	public UISprite bg;

	public UILabel title;

	public UILabel text;

	public UISprite sprite;

	public UILabel characterName;

	public GameObject buttonGo;

	public UILabel buttonGoLabel;

	public GameObject buttonCancel;

	public bool cancelByBackButtonOnDevice;

	public UILabel buttonCancelLabel;

	public DialogButton[] moreButtons;

	public BoxCollider[] colliders;

	public float speed = 1f;

	public AnimationCurve fadeInCurve;

	public AnimationCurve fadeOutCurve;

	public float hideDelay;

	public bool autoHide = true;

	public static float sortingOrder;

	public static int widgetDepth;

	public Action goAction;

	public System.Action action;

	public DialogContentController content;

	/// <summary>
	/// Fade progress from 0 to 1; Update stops advancing once it reaches 1.
	/// </summary>
	private float position;

	/// <summary>
	/// Either fadeInCurve or fadeOutCurve, mapping position to alpha.
	/// </summary>
	private AnimationCurve curve;

	/// <summary>
	/// Set by show and cleared by hide; Start reads it so that a dialog shown before its Start runs
	/// is not reset to hidden.
	/// </summary>
	private bool isReadyToDisable;

	public Dictionary<string, object> data;

	private float _panelAlpha;

	private string goToScene = string.Empty;

	/// <summary>
	/// Last offset passed to setDepth; refreshDepth raises it by one.
	/// </summary>
	private int lastDepth;

	/// <summary>
	/// Each widget under the dialog, paired with the depth it had when first collected; filled by
	/// GetAllChilds.
	/// </summary>
	private List<UIWidgetDepth> UIWidgetDepths = new List<UIWidgetDepth>();

	private List<UIWidget> UIWidgets = new List<UIWidget>();

	private bool _showCharacter = true;

	/// <summary>
	/// Shared by all dialogs: the last page a Go click redirected to, so a second redirect to the
	/// same page is skipped.
	/// </summary>
	public static string currentPage = string.Empty;

	private List<UIWidget> selectedWidgets = new List<UIWidget>();

	public OnSetDataDelegate OnSetDataEvent;

	public bool IsHidden()
	{
		// Also true before any show, since the alpha starts at 0.
		return _panelAlpha <= 0f;
	}

	private float panelAlpha
	{
		get
		{
			return _panelAlpha;
		}
		set
		{
			_panelAlpha = value;
			panel.alpha = _panelAlpha;
			foreach (UIPanel _morePanel in morePanels)
			{
				_morePanel.alpha = _panelAlpha;
				// Extra panels are deactivated only at exactly 0 and reactivated at any other
				// value; the main panel stays active and only becomes transparent.
				if (_morePanel.alpha == 0f)
				{
					_morePanel.gameObject.SetActive(false);
				}
				else if (!_morePanel.gameObject.activeSelf)
				{
					_morePanel.gameObject.SetActive(true);
				}
			}
		}
	}

	public void setDepth(int value)
	{
		lastDepth = value;
		// Collects widgets not seen before and records their current depth. Because depths are set
		// to start plus value, repeated calls do not add up: a widget starting at 5 becomes 8
		// after setDepth(3) and 9 after setDepth(4).
		GetAllChilds(base.transform);
		foreach (UIWidgetDepth depthEntry in UIWidgetDepths)
		{
			depthEntry.setDepth(value);
		}
	}

	public void show(UIShowDialogEvent e)
	{
		if (e.ID != ID)
		{
			return;
		}
		// Marks the dialog as shown, so a Start that runs later does not force it back to hidden.
		isReadyToDisable = true;
		// Sends analytics only for the cup-milestone dialog, once the tutorial is finished,
		// labelled by the selected PVP mode.
		if (ID == "next_cup_reached" && GameManager.Player.CurrentTutorial == Player.Tutorials.Completed)
		{
			if (PVPLocalData.PVPSelectedMode == PVPLocalData.PVPMode.CASUAL)
			{
				RGAnalytics.SendEvent("Milestone_Achieved", LevelManager.CurrentLevelData.timesPlayed.ToString(), "Casual", CupManager.Singleton.data.GetCupData(CupManager.Singleton.playerData.position).name, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
			}
			else if (PVPLocalData.PVPSelectedMode == PVPLocalData.PVPMode.SEASON)
			{
				RGAnalytics.SendEvent("Milestone_Achieved", LevelManager.CurrentLevelData.timesPlayed.ToString(), "Season", CupManager.Singleton.data.GetCupData(CupManager.Singleton.playerData.position).name, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
			}
		}
		senderID = e.senderID;
		// The background collider doubles as the open flag that OnUpdateData checks.
		bg.GetComponent<UnityEngine.Collider>().enabled = true;
		if (buttonGo)
		{
			buttonGo.SetActive(e.buttonGoEnabled);
		}
		if (buttonCancel)
		{
			buttonCancel.SetActive(e.buttonCancelEnabled);
		}
		foreach (DialogButton _moreButton in moreButtons)
		{
			_moreButton.button.SetActive(true);
		}
		foreach (BoxCollider _col in colliders)
		{
			_col.enabled = true;
		}
		content.showContentById(e.contentID);
		if (sprite)
		{
			sprite.spriteName = e.characterSprite;
		}
		if (characterName)
		{
			characterName.text = e.characterName;
		}
		if (buttonGoLabel)
		{
			buttonGoLabel.text = e.buttonGoText;
		}
		if (buttonCancelLabel)
		{
			buttonCancelLabel.text = e.buttonCancelText;
		}
		if (text)
		{
			text.text = e.text;
		}
		if (title)
		{
			title.text = e.title;
		}
		goToPage = e.goToPage;
		// "garage" maps to LevelManager's main scene name; other names are used as given.
		goToScene = ((e.goToScene == "garage") ? LevelManager.Singleton.mainScene : e.goToScene);
		hideDelay = e.hideDelay;
		autoHide = e.autoHide;
		// Restart the fade from 0 along fadeInCurve; at speed 1, Update reaches full progress
		// after one second of real time, and at speed 2 after half a second.
		position = 0f;
		curve = fadeInCurve;
		goAction = e.goAction;
		action = e.action;
		data = e.data;
		// Listeners see the new data before depth sorting and the character popup happen.
		if (this.OnSetDataEvent != null)
		{
			this.OnSetDataEvent(data);
		}
		StartCoroutine(ieSort());
		// An empty sprite name means no character popup; hide uses this flag so it sends the
		// matching hide event only when a popup was shown.
		_showCharacter = e.characterSprite != string.Empty;
		if (_showCharacter)
		{
			Events.instance.Raise(new UIShowCharacterEvent(e.characterName, e.characterSprite, false));
		}
	}

	private IEnumerator ieSort()
	{
		// Waits two end-of-frame points before asking DialogManager for the top layer;
		// refreshDepth then waits two more before applying the depth.
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		addSortingOrder();
	}

	public void hide()
	{
		// The fade restarts from 0 along fadeOutCurve, so alpha follows that curve rather than
		// continuing from its current value.
		position = 0f;
		isReadyToDisable = false;
		bg.GetComponent<UnityEngine.Collider>().enabled = false;
		curve = fadeOutCurve;
		if (buttonGo)
		{
			buttonGo.SetActive(false);
		}
		if (buttonCancel)
		{
			buttonCancel.SetActive(false);
		}
		foreach (DialogButton _moreButton in moreButtons)
		{
			_moreButton.button.SetActive(false);
		}
		foreach (BoxCollider _col in colliders)
		{
			_col.enabled = false;
		}
		if (_showCharacter)
		{
			Events.instance.Raise(new UIHideCharacterEvent());
		}
	}

	private void Start()
	{
		if (DialogManager.Singleton)
		{
			DialogManager.Singleton.addDialog(this);
		}
		// Skipped if show ran first; otherwise the dialog starts invisible, with position at 1 so
		// Update leaves alpha at 0, and every input turned off.
		if (!isReadyToDisable)
		{
			panelAlpha = 0f;
			position = 1f;
			curve = fadeOutCurve;
			if (buttonGo)
			{
				buttonGo.SetActive(false);
			}
			if (buttonCancel)
			{
				buttonCancel.SetActive(false);
			}
			bg.GetComponent<UnityEngine.Collider>().enabled = false;
			foreach (DialogButton _moreButton in moreButtons)
			{
				_moreButton.button.SetActive(false);
			}
			foreach (BoxCollider _col in colliders)
			{
				_col.enabled = false;
			}
		}
	}

	private List<Transform> GetAllChilds(Transform transformForSearch)
	{
		List<Transform> list = new List<Transform>();
		// The recursion fills UIWidgets and UIWidgetDepths as a side effect, and the returned list
		// stays empty. Only children are visited, not the dialog's own object, and a widget
		// already listed keeps its first recorded depth.
		foreach (Transform child in transformForSearch)
		{
			GetAllChilds(child);
			UIWidget widget = child.GetComponent<UIWidget>();
			if (widget != null && !UIWidgets.Contains(widget))
			{
				UIWidgets.Add(widget);
				UIWidgetDepths.Add(new UIWidgetDepth(widget));
			}
		}
		return list;
	}

	private void OnEnable()
	{
		// Handlers are added here and removed in OnDisable, so toggling the object does not stack
		// duplicate subscriptions.
		if (buttonGo)
		{
			UIEventListener.Get(buttonGo).onClick += OnClickGo;
		}
		if (buttonCancel)
		{
			UIEventListener.Get(buttonCancel).onClick += OnClickCancel;
		}
		foreach (DialogButton _moreButton in moreButtons)
		{
			if (_moreButton.button)
			{
				UIEventListener.Get(_moreButton.button).onClick += OnButtonClick;
			}
		}
		Events.instance.AddListener<UIUpdateDialogDataEvent>(OnUpdateData);
		Events.instance.AddListener<UIDialogActionEvent>(OnUIDialogAction);
	}

	private void OnDisable()
	{
		if (buttonGo)
		{
			UIEventListener.Get(buttonGo).onClick -= OnClickGo;
		}
		if (buttonCancel)
		{
			UIEventListener.Get(buttonCancel).onClick -= OnClickCancel;
		}
		foreach (DialogButton _moreButton in moreButtons)
		{
			if (_moreButton.button)
			{
				UIEventListener.Get(_moreButton.button).onClick -= OnButtonClick;
			}
		}
		Events.instance.RemoveListener<UIUpdateDialogDataEvent>(OnUpdateData);
		Events.instance.RemoveListener<UIDialogActionEvent>(OnUIDialogAction);
	}

	private void OnUIDialogAction(UIDialogActionEvent e)
	{
		// Every dialog receives this event: when the out_of_resource dialog is cancelled, any
		// dialog still more than 10% visible hides as well.
		if (e.sender.ID == "out_of_resource" && e.action == UIDialogActionEvent.Action.Cancel && panelAlpha > 0.1f)
		{
			hide();
		}
	}

	private void OnClickGo(GameObject obj)
	{
		// A scene change takes priority: a page set alongside it is not redirected now but stored
		// in RedirectUIManager.OnReturnToGarageAction.
		if (!string.IsNullOrEmpty(goToScene))
		{
			if (goToPage != string.Empty)
			{
				RedirectUIManager.OnReturnToGarageAction = delegate
				{
					Events.instance.Raise(new RedirectEvent(goToPage, false, false));
				};
			}
			loadScene(goToScene);
		}
		else if (!string.IsNullOrEmpty(goToPage) && !currentPage.Equals(goToPage))
		{
			Debug.Log(goToPage);
			// Redirects only when the page differs from the shared currentPage.
			currentPage = goToPage;
			Debug.Log("Current Page  " + currentPage);
			Events.instance.Raise(new RedirectEvent(goToPage, false, false));
		}
		// Confirm is raised in every case, after any scene load or redirect has started and before
		// the callbacks run.
		Events.instance.Raise(new UIDialogActionEvent(this, UIDialogActionEvent.Action.Confirm));
		if (goAction != null)
		{
			goAction.Enter();
		}
		if (action != null)
		{
			action();
		}
		// Hides after hideDelay only when autoHide is set; otherwise the dialog stays open until
		// hide is called elsewhere.
		if (autoHide)
		{
			StartCoroutine(ieHide());
		}
	}

	private void loadScene(string _toScene)
	{
		// If a SceneFadeInOut exists, the load goes through its ending fade, and the current scene
		// name is saved in GameManager.previewSceneData, along with the car's position and
		// rotation when a car exists; without one, the level loads directly.
		SceneFadeInOut sceneFadeInOut = (SceneFadeInOut)UnityEngine.Object.FindObjectOfType(typeof(SceneFadeInOut));
		if (sceneFadeInOut)
		{
			sceneFadeInOut.toScene = _toScene;
			sceneFadeInOut.showUIBySceneEnding = false;
			sceneFadeInOut.setState(SceneFadeInOut.State.SceneEnding);
			sceneFadeInOut.alpha = 1f;
			GameManager.previewSceneData.SceneName = Application.loadedLevelName;
			if (GameManager.Player.car != null && GameManager.Player.car.vehicleController != null)
			{
				GameManager.previewSceneData.playerPosition = GameManager.Player.car.vehicleController.transform.position;
				GameManager.previewSceneData.playerRotation = GameManager.Player.car.vehicleController.transform.rotation;
			}
		}
		else
		{
			GameManager.LoadLevel(_toScene);
		}
	}

	/// <summary>
	/// Lets other code take the same path as pressing the cancel button.
	/// </summary>
	public void ClickCancel()
	{
		OnClickCancel(buttonCancel);
	}

	private void OnClickCancel(GameObject obj)
	{
		// Cancel is announced before hiding, so listeners still see the dialog visible.
		Events.instance.Raise(new UIDialogActionEvent(this, UIDialogActionEvent.Action.Cancel));
		hide();
	}

	private void OnButtonClick(GameObject obj)
	{
		// Raises a click event for the first moreButtons entry whose GameObject was clicked.
		foreach (DialogButton _moreButton in moreButtons)
		{
			if (obj == _moreButton.button)
			{
				Events.instance.Raise(new UIDialogButtonClickEvent(this, _moreButton));
				break;
			}
		}
	}

	private void OnUpdateData(UIUpdateDialogDataEvent e)
	{
		// Applies only to this dialog while it is open, judged by the background collider that
		// show enables and hide disables. Unlike show, it leaves goToScene, action, data and
		// content untouched, and it needs buttonGo, buttonCancel, text and title assigned.
		if (e.ID != ID || !bg.GetComponent<UnityEngine.Collider>().enabled)
		{
			return;
		}
		buttonGo.SetActive(e.buttonGoEnabled);
		buttonCancel.SetActive(e.buttonCancelEnabled);
		if (sprite)
		{
			sprite.spriteName = e.characterSprite;
		}
		if (characterName)
		{
			characterName.text = e.characterName;
		}
		if (buttonGoLabel)
		{
			buttonGoLabel.text = e.buttonGoText;
		}
		if (buttonCancelLabel)
		{
			buttonCancelLabel.text = e.buttonCancelText;
		}
		text.text = e.text;
		title.text = e.title;
		goToPage = e.goToPage;
		hideDelay = e.hideDelay;
		autoHide = e.autoHide;
		goAction = e.goAction;
	}

	public void refreshDepth()
	{
		StartCoroutine(ie_refreshDepth());
	}

	private IEnumerator ie_refreshDepth()
	{
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		// Uses the last offset plus one: if setDepth was last called with 10, widgets end at their
		// start depth plus 11, and lastDepth becomes 11.
		setDepth(lastDepth + 1);
	}

	private void addSortingOrder()
	{
		if (DialogManager.Singleton)
		{
			DialogManager.Singleton.setDialogDepthToFirstLayer(this);
		}
		refreshDepth();
	}

	private void findAllUIWidgets(Transform _transform)
	{
		foreach (Transform child in _transform)
		{
			// GetComponents picks up every UIWidget on a child, not just one.
			UIWidget[] widgets = child.GetComponents<UIWidget>();
			if (widgets.Length > 0)
			{
				selectedWidgets.AddRange(widgets);
			}
			findAllUIWidgets(child);
		}
	}

	private void orderWidget(int value)
	{
		findAllUIWidgets(base.transform);
		// Adds value to each widget's current depth, unlike setDepth, which works from recorded
		// start depths.
		foreach (UIWidget selectedWidget in selectedWidgets)
		{
			selectedWidget.depth += value;
		}
	}

	private IEnumerator ieHide()
	{
		// Counts real time, so Time.timeScale does not affect the delay; a hideDelay of 0 hides at
		// once.
		float start = Time.realtimeSinceStartup;
		while (Time.realtimeSinceStartup < start + hideDelay)
		{
			yield return null;
		}
		hide();
	}

	private void Update()
	{
		// Does nothing once the fade reaches 1; otherwise advances by the pause-aware real delta
		// scaled by speed, clamps it, and samples the curve, clamping alpha to [0,1].
		if (!(position >= 1f))
		{
			position += GameManager.Pause.realDeltaTime * speed;
			position = Mathf.Clamp(position, 0f, 1f);
			panelAlpha = Mathf.Clamp(curve.Evaluate(position), 0f, 1f);
		}
	}
}
