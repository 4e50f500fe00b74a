/*
 * Marker component: BreakableObject raises a car-destroyed event only when this is present.
 */
using UnityEngine;

public class BreakableCar : MonoBehaviour
{
    public string carType = string.Empty;
}
