using System;
using UnityEngine;

/// <summary>
/// Provides a dummy ad. interface, that has two buttons on the centre of screen. Close button and a success button
/// </summary>
public class AdProviderDummy : AAdProvider
{
    private bool isShowing;

    /// <summary>
    /// Return every type that there is.
    /// </summary>
    /// <returns></returns>
    public override AdType[] GetSupportedAdTypes()
    {
        // Every defined AdType is listed, so IsSupportedAdType is true for any defined value.
        return (AdType[])Enum.GetValues(typeof(AdType));
    }

    protected override void Load(AdType type)
    {
        // Loading is instant and always succeeds.
        LoadedType = type;
        RaiseLoadFinished(true);
    }

    protected override void Show()
    {
        isShowing = true;
    }

    


    void OnGUI()
    {
        if (isShowing)
        {
            // Both buttons are 300x150 and centred horizontally. Dismiss sits just above the
            // midline and click just below it; on 1920x1080 they land at (810,390) and (810,540).
            if (GUI.Button(new Rect(Screen.width / 2 - 150, Screen.height / 2 - 150, 300, 150), "dismiss ad"))
            {
                // Clearing isShowing hides both buttons on the next OnGUI pass.
                isShowing = false;
                RaiseAdFinished(AdAction.DISMISSED);
            }

            if (GUI.Button(new Rect(Screen.width / 2 - 150, Screen.height / 2, 300, 150), LoadedType + " click ad"))
            {
                isShowing = false;
                RaiseAdFinished(AdAction.CLICKED);
            }
        }
    }


}
