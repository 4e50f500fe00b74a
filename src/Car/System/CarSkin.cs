/*
 * One car skin: an atlas material per render context (garage, cruise, wreck), availability and
 * ownership flags, and a price. Also declares an empty inspector marker attribute.
 */
using UnityEngine;
using System;

public class CarSkinAttribute : PropertyAttribute
{
    public CarSkinAttribute()
    {
    }
}
[Serializable]
public class CarSkin
{
    public static int lastId = 0;

    public string id;
    public string name;
    public bool isActive;
    public bool isDefault;
    public bool isPurchased;
    public bool isSelected;
    public Material garageCarAtlas;
    public Material cruiseCarAtlas;
    public Material wrecksCarAtlas;
    public Price price = new Price();
}
