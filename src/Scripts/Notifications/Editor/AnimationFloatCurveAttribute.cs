using UnityEngine;
using System.Runtime.CompilerServices;

/// <summary>
/// Attribute that carries speed bounds and a curve-clamp flag for a property drawer.
/// </summary>
public class AnimationFloatCurveAttribute : PropertyAttribute
{

    public float minSpeed;
    public float maxSpeed;
    public bool clampCurve;

    public AnimationFloatCurveAttribute(float minSpeed, float maxSpeed, bool clampCurve = false)
    {
        this.minSpeed = minSpeed;
        this.maxSpeed = maxSpeed;
        this.clampCurve = clampCurve;
    }

}
