/*
 * Holds a dialog event set in the inspector.
 */
using UnityEngine;

public class CarTierUnlockedEventTrigger : MonoBehaviour 
{
	public UIShowDialogEvent dialog;
}
