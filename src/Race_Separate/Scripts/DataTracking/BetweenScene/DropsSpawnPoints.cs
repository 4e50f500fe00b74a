/*
 * Draws editor gizmos that mark a drop's spawn spot. A yellow dot marks the pivot, blue and red
 * unit wire cubes are stacked above it, and a green sphere shows triggerRadius.
 */
using UnityEngine;

public class DropsSpawnPoints : MonoBehaviour 
{
	/// <summary>
	/// In the code shown here, this radius is used only to size the green gizmo sphere.
	/// </summary>
	public float triggerRadius = 1.73f;
	
	public DropsReward reward = new DropsReward();
	
	void OnDrawGizmos() 
	{
		Color _color = Gizmos.color;
		
		// The colour has zero alpha, so this cube is drawn fully transparent.
		Gizmos.color = new Color(1,1,1,0);
		Gizmos.DrawCube(transform.position + transform.up * 0.5f, new Vector3(2,1,2));    
		
		Gizmos.color = Color.yellow;
		Gizmos.DrawWireSphere(transform.position,0.1f);
		
		Gizmos.color = Color.blue;
		Gizmos.DrawWireCube(transform.position + transform.up * 0.5f, new Vector3(1,1,1)); 
		
		Gizmos.color = new Color(1,1,1,0);
		Gizmos.DrawCube(transform.position + transform.up * 1.5f, new Vector3(1,1,1)); 
		
		Gizmos.color = Color.red;
		Gizmos.DrawWireCube(transform.position + transform.up * 1.5f, new Vector3(1,1,1));  
		
		Gizmos.color = Color.green;
		Gizmos.DrawWireSphere(transform.position, triggerRadius);
				
		// Restores the caller's gizmo colour so later gizmo drawing is not tinted.
		Gizmos.color = _color;
    }  
}
