/*
 * Thin wrapper over an NGUI progress bar made of bar, background and icon sprites plus a text
 * label; fillAmount reads and writes the bar sprite's fill, and the setters toggle the icon, the
 * text or the whole bar through NGUITools.SetActive.
 */
using UnityEngine;

public class UIProgressbar : MonoBehaviour{
    public float fillAmount{
        set{
            bar.fillAmount = value;
        }
        get{
            return bar.fillAmount;
        }
    }

    public UISprite bar;
    public UISprite bg;
    public UISprite icon;
    public UILabel text;

    public void setIconActive(bool value){
        NGUITools.SetActive(icon.gameObject, value);
    }
    public void setTextActive(bool value){
        NGUITools.SetActive(text.gameObject, value);
    }

    public void setActive(bool value){
        NGUITools.SetActive(gameObject, value);
    }
}
