/*
 * Marks a chaser spawn location and holds its chaser prefab. In the Scene view, OnDrawGizmos draws
 * a translucent green sphere of radius 1 and a cyan arrowhead pointing along the forward axis.
 */
using UnityEngine;

public class ChaserSpawnPoint : MonoBehaviour
{
    public GameObject chaserPrefab;

    void OnDrawGizmos()
    {
        Color color = Gizmos.color;

        Color sphereColor = Color.green;
        sphereColor.a = 0.3f;
        Gizmos.color = sphereColor;
        Gizmos.DrawSphere(transform.position, 1f);
        Gizmos.color = Color.green;
        Gizmos.DrawWireSphere(transform.position, 1f);
        Gizmos.color = Color.cyan;
        Gizmos.DrawLine(transform.forward * 1f + transform.position + transform.right, transform.forward * 3f + transform.position);
        Gizmos.DrawLine(transform.forward * 1f + transform.position + -transform.right, transform.forward * 3f + transform.position);
        Gizmos.DrawLine(transform.forward * 1f + transform.position + -transform.right, transform.forward * 1f + transform.position + transform.right);
        // Restores the previous gizmo colour so other gizmo drawing is unaffected.
        Gizmos.color = color;
    }
}
