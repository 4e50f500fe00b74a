/*
 * Abstract base for pickups; each subclass defines what Pickup does.
 */
using UnityEngine;

public abstract class Collectable : MonoBehaviour {

    public abstract void Pickup ();
}
