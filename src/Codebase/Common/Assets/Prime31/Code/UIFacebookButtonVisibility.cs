/*
 * Outside the editor, shows the ui object when Terms.FacebookEnabled is true and hides it
 * otherwise, each time this component is enabled.
 */
using UnityEngine;
using Prime31;

public class UIFacebookButtonVisibility : MonoBehaviour {

    public GameObject ui;

    private void OnEnable()
    {
        if (Application.isEditor)
            return;

        if (!Terms.FacebookEnabled)
            ui.SetActive(false);
        else
            ui.SetActive(true);
    }
}
