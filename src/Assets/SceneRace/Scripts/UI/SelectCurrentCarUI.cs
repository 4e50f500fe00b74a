using UnityEngine;

public class SelectCurrentCarUI : MonoBehaviour {
    void OnClick() {
        CarDealerManager.Singleton.updateSelectedCar();
        Events.instance.Raise(new CarSelectedEvent(GameManager.Player.car));
	}
}
