/*
 * Forwards an NGUI click to a UIPanelVisibility, calling the method chosen by action with the
 * group name; DeactivateAll ignores the name.
 */
using UnityEngine;

public class UIPanelVisibilityToggler : MonoBehaviour {
    public UIPanelVisibility visibilityManager;
    public Actions action;
    /// <summary>
    /// Group name passed to visibilityManager; it must match a Category name there.
    /// </summary>
    public string name;

    void OnClick() {
        switch (action) {
            case Actions.Activate:
                visibilityManager.Activate(name);
                break;

            case Actions.Deactivate:
                visibilityManager.Deactivate(name);
                break;

            case Actions.DeactivateAll:
                visibilityManager.DeactivateAll();
                break;

            case Actions.Toggle:
                visibilityManager.Toggle(name);
                break;
        }
    }

    public enum Actions {
        Activate,
        Deactivate,
        Toggle,
        DeactivateAll
    }
}
