/*
 * Serializable pair of center-of-gravity coordinates in inches, with Inspector defaults.
 */
using UnityEngine;


[System.Serializable]
public class CenterOfGravity
{
	public float xInInch = 22.36f;
	public float yInInch = 27.35f;
}
