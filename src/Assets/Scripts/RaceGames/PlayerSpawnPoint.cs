/*
 * Draws an editor marker for a player spawn: a translucent green sphere with a wire outline and a
 * cyan triangle pointing along the transform's forward, restoring the previous gizmo colour
 * afterwards.
 */
using UnityEngine;

public class PlayerSpawnPoint : MonoBehaviour 
{
	void OnDrawGizmos()
	{
		Color c = Gizmos.color;
		Color c2 = Color.green;
		c2.a = 0.3f;
		Gizmos.color = c2;
		Gizmos.DrawSphere(transform.position, 1);
		
		Gizmos.color = Color.green;
		Gizmos.DrawWireSphere(transform.position, 1);
		Gizmos.color = Color.cyan;
		
		Gizmos.DrawLine(transform.forward * 1 + transform.position + transform.right, transform.forward * 3 + transform.position);
		Gizmos.DrawLine(transform.forward * 1 + transform.position + -transform.right, transform.forward * 3 + transform.position);
		Gizmos.DrawLine(transform.forward * 1 + transform.position + -transform.right, transform.forward * 1 + transform.position + transform.right);

		Gizmos.color = c;
	}
}
