/*
 * Holds the list of TraffickingDeals offered at one spot. On Start, each deal that has a dropoff
 * point records that point's GameObject name, and every deal hides its obstruction group. The
 * gizmos draw an editor marker plus a green sphere of triggerRadius.
 */
using UnityEngine;
using System.Collections.Generic;

public class DealSpawnPoint : MonoBehaviour {

    [HideInInspector]
    public int id;

    /// <summary>
    /// Only drawn as a gizmo here; nothing in this class tests distance against it.
    /// </summary>
    public float triggerRadius = 1.73f;
	public string group = "group1";

	public List<TraffickingDeal> deals = new List<TraffickingDeal>();
	
	void Start () {
		foreach (var _deal in deals) {

            // Deals without a dropoff point keep whatever name they already carried.
            if(_deal.dropoffPoint != null)
                _deal.dropoffPointGameObjectName = _deal.dropoffPoint.gameObject.name;

			// Hides the deal's obstructions at scene start, so they appear only when something
			// shows them.
			_deal.missionObstructionsGroup.hide();
		}
	}

	void OnDrawGizmos()
	{
		Color col = Gizmos.color;
		Gizmos.color = new Color (1, 1, 1, 0);
		Gizmos.DrawCube (transform.position + transform.up * 0.5f, new Vector3 (2, 1, 2));

		Gizmos.color = Color.yellow;
		Gizmos.DrawWireSphere (transform.position, 0.1f);

		Gizmos.color = Color.blue;
		Gizmos.DrawWireCube (transform.position + transform.up * 0.5f, new Vector3 (1, 1, 1));

		Gizmos.color = new Color (1, 1, 1, 0);
		Gizmos.DrawCube (transform.position + transform.up * 1.5f, new Vector3 (1, 1, 1));

		Gizmos.color = Color.red;
		Gizmos.DrawWireCube (transform.position + transform.up * 1.5f, new Vector3 (1, 1, 1));
        
        Gizmos.color = Color.green;
        Gizmos.DrawWireSphere(transform.position, triggerRadius);

		Gizmos.color = col;
	}
}
