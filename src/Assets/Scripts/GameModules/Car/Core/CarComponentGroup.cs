/*
 * A named category and its ordered list of upgrade components.
 */
using System;
using UnityEngine;

[Serializable]
public class CarComponentGroup
{
	public string category;
	public CarComponent[] components;
	[HideInInspector]
	public bool isFoldOut;
}
