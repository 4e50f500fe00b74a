/*
 * Plays or stops a set of particle systems together; state reflects only the first system, so the
 * array must not be empty.
 */
using UnityEngine;

public class NitroVisualization : MonoBehaviour
{	
	public ParticleSystem[] particleSystem;
	public bool state { get { return particleSystem[0].isPlaying; } }	

	public void start()
	{
		for(int i = 0; i < particleSystem.Length; i++)
		{
			particleSystem[i].Clear();
			particleSystem[i].Play();
		}
	}
	
	public void stop()
	{
		for(int i = 0; i < particleSystem.Length; i++)
		{
			particleSystem[i].Stop();
		}
	}
}
