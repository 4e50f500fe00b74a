/*
 * Owns every dialog instance and routes show and hide events to them by ID. On Awake the first
 * manager survives scene loads, attaches itself under a UI transform found by path, instantiates
 * each template and indexes it by dialog ID; later copies destroy themselves. A separate list
 * holds registered dialogs in stacking order, with the last entry on top, and sets their depth and
 * z position. Before a level load it detaches from its parent and reattaches afterwards, and
 * Escape cancels the top dialog outside tutorials.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DialogManager : MonoBehaviour
{
    public Transform parent;
    /// <summary>
    /// Comma-separated path made of a root object name followed by child names, resolved by
    /// getParent.
    /// </summary>
    public string parentTransformName = "UI Root (2D),Camera";

    public List<DialogTemplateHolder> templates = new List<DialogTemplateHolder>();
    /// <summary>
    /// Maps dialog ID to template and is filled in Awake; a duplicate ID in templates makes
    /// Dictionary.Add throw.
    /// </summary>
    private Dictionary<string, DialogTemplateHolder> _buffer = new Dictionary<string, DialogTemplateHolder>();

    public static DialogManager Singleton { get; private set; }

    private List<Dialog> _dialogs = new List<Dialog>();

    public bool HasActiveDialogs()
    {
        bool result = false;

        for (int i = 0; i < _dialogs.Count; i++)
        {
            if (!_dialogs[i].IsHidden()) result = true;
        }

        if (result == true) return true;
        return false;
    }

    public Dialog GetActiveDialog()
    {
        Dialog result = null;
        // Scans from the end because later entries sit higher in the stack; returns the topmost
        // dialog that is not hidden, or null.
        for (int i = _dialogs.Count-1; i >= 0; i--)
        {
            if (_dialogs[i] != null && !_dialogs[i].IsHidden())
            {
                result = _dialogs[i];
                break;
            }
        }
        return result;
    }

    public List<Dialog> getDialogs()
    {
        return _dialogs;
    }

    public void addDialog(Dialog _dialog)
    {
        _dialogs.Add(_dialog);
    }

    public void setDialogDepthToFirstLayer(Dialog _dialog)
    {
        // Moving the dialog to the end makes it the top; a dialog not yet listed is simply
        // appended.
        if (_dialogs.Contains(_dialog))
        {
            _dialogs.Remove(_dialog);
        }
        _dialogs.Add(_dialog);
        updateDialogDepth();
    }

    public void updateDialogDepth()
    {
        for (int i = 0; i < _dialogs.Count; i++)
        {
            Dialog _dialog = _dialogs[i];
            // Depth grows by 100 and z falls by 20 per position, e.g. index 2 gets depth 200 and z
            // -40, which places it in front.
            _dialog.setDepth(i * 100);
            _dialog.transform.localPosition = new Vector3(_dialog.transform.localPosition.x, _dialog.transform.localPosition.y, i * -20);
        }
    }

    void Awake()
    {
        if (Singleton == null)
        {
            DontDestroyOnLoad(this);

            Singleton = this;
            if (parent == null)
            {
                parent = getParent(parentTransformName);
                transform.parent = parent;
                transform.localPosition = Vector3.zero;
                transform.localScale = Vector3.one;
            }
            for (int i = 0; i < templates.Count; i++)
            {
                templates[i].init(transform);
                _buffer.Add(templates[i].dialogID, templates[i]);
            }
        }
        else if (Singleton != this)
        {
            // A second manager removes its whole object, so only the first manager's templates and
            // listeners exist.
            Destroy(gameObject);
            return;
        }
    }

    void OnLevelWasLoaded(int level)
    {
        if (this.transform.parent == null)
        {
            parent = getParent(parentTransformName);
            transform.parent = parent;
            transform.localPosition = Vector3.zero;
            transform.localScale = Vector3.one;
        }
    }

    void OnBeforLoadLevel(BeforLoadLevelEvent e)
    {
        // Detaching before a load stops the manager from being a child of the outgoing scene's UI;
        // OnLevelWasLoaded reattaches it to the parent found in the new scene.
        this.transform.parent = null;
    }

    void OnEnable()
    {
        Events.instance.AddListener<UIShowDialogEvent>(OnShow);
        Events.instance.AddListener<UIHideDialogEvent>(OnHide);

        Events.instance.AddListener<BeforLoadLevelEvent>(OnBeforLoadLevel);
    }

    void OnDisable()
    {
        Events.instance.RemoveListener<UIShowDialogEvent>(OnShow);
        Events.instance.RemoveListener<UIHideDialogEvent>(OnHide);

        Events.instance.RemoveListener<BeforLoadLevelEvent>(OnBeforLoadLevel);
    }

    void OnShow(UIShowDialogEvent e)
    {
        Dialog _dialog = getDialogByID(e.ID);
        if (_dialog == null)
        {
            Debug.LogError("There is no dialog template with (" + e.ID + ") ID");
            return;
        }
        _dialog.show(e);
    }

    void OnHide(UIHideDialogEvent e)
    {
        Dialog _dialog = getDialogByID(e.ID);
        if (_dialog == null)
        {
            Debug.LogError("There is no dialog template with (" + e.ID + ") ID");
            return;
        }
        _dialog.hide();
    }

    private Dialog getDialogByID(string _ID)
    {
        if (_buffer.ContainsKey(_ID))
            return _buffer[_ID].dialog;
        return null;
    }

    public Transform getParent(string transformName)
    {
        // E.g. "UI Root (2D),Camera" finds the object named UI Root (2D), then its child Camera; a
        // missing step makes the result null.
        string[] getNameArray = transformName.Split(',');

        Transform _result = null;
        for (int i = 0; i < getNameArray.Length; i++)
        {
            if (i == 0)
            {
                GameObject findParent = GameObject.Find(getNameArray[i]);
                _result = findParent != null ? findParent.transform : null;
            }
            else
            {
                if (_result != null)
                {
                    _result = _result.FindChild(getNameArray[i]);
                }
            }
        }
        return _result;
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // The back button does nothing while a tutorial is in progress.
            if (GameManager.Player.CurrentTutorial != Player.Tutorials.Completed && GameManager.Player.CurrentTutorial != Player.Tutorials.Disabled) return;
            Dialog activeDialog = Singleton.GetActiveDialog();
            // Only the topmost visible dialog is cancelled, and only if it allows cancel by the
            // device back button.
            if (activeDialog != null && activeDialog.cancelByBackButtonOnDevice)
            {
                activeDialog.ClickCancel();
            }
        }
    }
}
