/*
 * Holds an Android developer key string settable in the inspector.
 */
using UnityEngine;


public class BuyIAP : MonoBehaviour
{
	public string AndroidDeveloperKey = "YOUR_ANDROID_LICENSE_KEY";
	
}
