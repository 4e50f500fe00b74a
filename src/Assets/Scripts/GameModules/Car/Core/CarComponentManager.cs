/*
 * Component holding an editable CarComponentList marked with CarComponentListAttribute.
 */
using UnityEngine;

public class CarComponentManager : MonoBehaviour
{
	[CarComponentList]
	public CarComponentList componentList = new CarComponentList ();
}
