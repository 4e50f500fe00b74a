/*
 * Empty PropertyAttribute that marks CarComponentList fields, as on CarComponentManager.
 */
using UnityEngine;

public class CarComponentListAttribute : PropertyAttribute
{
}
