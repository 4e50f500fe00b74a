/*
 * Trigger-based cash pickup: when a collider tagged Player under the player's car root enters, it
 * raises an add-cash event for value. It then deactivates itself, so it pays only once.
 */
using UnityEngine;

public class CashCollectableSP : MonoBehaviour {

    public int value = 100;
    public string format = "${0}";

    private void OnTriggerEnter (Collider collider) {
        if (GameManager.Player.car != null && collider.transform.root.gameObject == GameManager.Player.car.gameObject) {
            if(collider.transform.tag == "Player") {
                Events.instance.Raise (new AddCashEvent (value));
                gameObject.SetActive (false);
            }
        }
    }
}
