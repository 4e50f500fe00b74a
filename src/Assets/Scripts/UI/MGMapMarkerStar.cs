/*
 * Shows one of two objects, the active or the inactive star look.
 */
using UnityEngine;

public class MGMapMarkerStar : MonoBehaviour
{
	public GameObject obj_star_active, obj_star_deactive;
	
	public void setActive(bool _value)
	{
		obj_star_active.SetActive(_value);
		obj_star_deactive.SetActive(!_value);
	}
}
