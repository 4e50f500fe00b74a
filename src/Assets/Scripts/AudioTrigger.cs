/*
 * Plays the assigned sound when the player's car first enters this trigger, and draws a
 * translucent blue sphere gizmo at its position.
 */
using UnityEngine;

public class AudioTrigger : MonoBehaviour {
    public AudioSource Sound;
    private bool play = false;
    public bool loop = true;

    void OnTriggerEnter(Collider collider)
    {
   	 	// Check if the Player just entered
        if(GameManager.Player.car != null && collider.transform.root.gameObject == GameManager.Player.car.gameObject && !play)
        { 
            // Never cleared here, so later entries stay silent.
            play = true;
            Sound.Play();
        }
    }

	void OnDrawGizmos()
	{
		Color temp = Gizmos.color;
		Color myColor = Color.blue;
		myColor.a = 0.3f;
		Gizmos.color = myColor;
		Gizmos.DrawSphere(transform.position, 1);
		Gizmos.color = Color.blue;
		Gizmos.DrawWireSphere(transform.position, 1);
		Gizmos.color = temp;
	}
}
