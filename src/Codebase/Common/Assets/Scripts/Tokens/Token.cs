/*
 * A data asset for one collectible token. Its id is the key TokenManager uses for counts and saved
 * prefs.
 */
using System;
using UnityEngine;


[Serializable]
public class Token : ScriptableObject
{
    public enum TokenType
    {
        Car,
        Upgrade,
        Skin,

        CarSkin
    }
	public string id;
	public TokenType tokenType;
	public int goldPrise;
	public bool active = true;

	public UIAtlas iconAtlas;
	public string spriteName;
}
