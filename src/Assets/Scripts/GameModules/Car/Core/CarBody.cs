/*
 * Serializable holder for the Transform of a car body model.
 */
using System;
using UnityEngine;

[Serializable]
public class CarBody
{
	public Transform Model;
}
