/*
 * When a collider on the Player layer enters this trigger, plays the money effect on the player's
 * current car, if that car has one.
 */
using UnityEngine;

public class MoneyVisualizationTrigger : MonoBehaviour
{

	void OnTriggerEnter(Collider collider)
	{
		if(GameManager.Player.car != null)
		{

			if(collider.gameObject.layer == LayerMask.NameToLayer("Player"))
			{
				MoneyVisualizationManager manager = GameManager.Player.car.GetComponent<MoneyVisualizationManager>();
                if (manager)
                {
                    manager.play();
                }
			}
		}
	}
}
