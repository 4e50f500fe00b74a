/*
 * A snap marker that draws a red sphere, or a green one when onSnap is set, and clears onSnap
 * after every draw, so it stays green only while something sets onSnap before each repaint.
 */
using UnityEngine;

public class SnapPoint : MonoBehaviour {
	public Transform parent;
	[HideInInspector] public Transform parenParent;
	[HideInInspector] public bool onSnap = false;

	private void OnDrawGizmos() {
		Color c = Gizmos.color;
		if(!onSnap) {
			Gizmos.color = Color.red;
			Gizmos.DrawWireSphere(transform.position, 1f);
		}else {
			Gizmos.color = Color.green;
			Gizmos.DrawWireSphere(transform.position, 0.7f);
		}
		Gizmos.color = Color.yellow;
		Gizmos.DrawWireSphere(transform.position, 0.25f);
		Gizmos.color = new Color(0f, 0f, 0f, 0f);
		Gizmos.DrawSphere(transform.position, 1f);
		Gizmos.color = c;
		onSnap = false;
	}
}
