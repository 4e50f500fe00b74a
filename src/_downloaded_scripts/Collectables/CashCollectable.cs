/*
 * Collectable whose Pickup raises an add-cash event carrying value, 100 by default.
 */
using UnityEngine;

public class CashCollectable : Collectable {

    public int value = 100;
    public string format = "${0}";
    
    public override void Pickup () {
        Events.instance.Raise (new AddCashEvent(value));
    }
}
