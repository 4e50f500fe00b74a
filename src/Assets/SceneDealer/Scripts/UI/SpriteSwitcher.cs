using UnityEngine;
using System.Collections.Generic;

public class SpriteSwitcher : MonoBehaviour {
    public List<UISprite> sprites;

    public void Activate(string name)
    {
        foreach (UISprite item in sprites)
        {
            NGUITools.SetActive(item.gameObject, item.name == name);
        }
    }
}
