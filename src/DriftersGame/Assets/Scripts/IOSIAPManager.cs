/*
 * Exposes an IOSIAPManager Singleton assigned in Awake, plus an empty IOSIAPEventListener
 * component in the Prime31 namespace.
 */
using Prime31;
using UnityEngine;

namespace Prime31
{
	public class IOSIAPEventListener : MonoBehaviour
	{

	}
}

public class IOSIAPManager : MonoBehaviourGUI
{
	public bool debug = true;

	public static IOSIAPManager Singleton { get; private set; }

	private void Awake() {
		Singleton = this;
	}

	public void purchaseProduct(string productIdentifier, int quantity) {
	}
}
