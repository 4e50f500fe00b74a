/*
 * Marks where an active deal is delivered. When an object tagged Player enters the trigger while
 * the visual model is shown, the point reports success to the current TraffickingManager and hides
 * the model. The gizmos only draw a marker in the editor.
 */
using UnityEngine;

public class DealDropoffPoint : MonoBehaviour {

    public GameObject visualModel;

    void OnTriggerEnter(Collider other)
    {
        // The model's visibility doubles as the armed flag, so once the model is hidden a second
        // entry does nothing.
        if (visualModel.activeSelf && other.gameObject.tag == "Player")
        {
            TraffickingManager.currentManager.SucceedDeal();
			this.SetActive(false);
        }
    }

    public void SetActive(bool _value)
    {
        visualModel.SetActive(_value);
    }

    void OnDrawGizmos()
    {
        Color col = Gizmos.color;
        Gizmos.color = new Color(1, 1, 1, 0);
        Gizmos.DrawCube(transform.position + transform.up * 1.5f, new Vector3(0.5f, 3f, 0.5f));
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(transform.position, 0.1f);

        Gizmos.color = Color.blue;
        Gizmos.DrawWireCube(transform.position + transform.up * 1.5f, new Vector3(0.5f, 3f, 0.5f));

        Gizmos.color = Color.red;
        Gizmos.DrawWireCube(transform.position + transform.up * 3f + transform.forward * 1f, new Vector3(0.2f, 0.5f, 2f));

        Gizmos.color = col;
    }
}
