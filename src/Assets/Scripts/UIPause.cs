/*
 * Turns the colliders of the listed buttons on or off, so NGUI clicks on them are allowed or
 * blocked.
 */
using UnityEngine;

public class UIPause : MonoBehaviour {
    public  UIImageButton[] buttons;
    public void enableButtons(bool value)
    {
        foreach(UIImageButton btn in buttons)
            btn.GetComponent<Collider>().enabled = value;
    }
}
