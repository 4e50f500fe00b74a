/*
 * Spawns a particle effect as a stopped child of this object. Once play is called, the effect
 * starts after a one-second delay. isPlaying is never cleared, so only the first play call has any
 * effect.
 */
using UnityEngine;
using System.Collections;

public class MoneyVisualizationManager : MonoBehaviour
{
	public GameObject particlePrefab;
	private ParticleSystem particleInstance;

	private bool canPlay;

	public Vector3 offset = Vector3.zero;

	// Use this for initialization
	void Start()
	{
		GameObject particleGameObject = (GameObject)Instantiate(particlePrefab, transform.localPosition, transform.localRotation);
		particleInstance = particleGameObject.GetComponent<ParticleSystem>();

		particleGameObject.transform.parent = transform;
		particleGameObject.transform.localPosition = offset;

		particleInstance.Stop();		
	}

	bool isPlaying = false;
	float displayDelay = 1;
	public void play()
	{
		if (!isPlaying)
		{
			StartCoroutine(iePlay());
		}
	}

	IEnumerator iePlay()
	{
		isPlaying = true;
		yield return new WaitForSeconds(displayDelay);
		canPlay = true;
	}

	// Update is called once per frame
	void Update()
	{
		// After the delay, Update restarts the effect whenever it stops, so it keeps replaying.
		if(canPlay && !particleInstance.isPlaying)
		{
			particleInstance.Play();
		} else if(!canPlay && particleInstance.isPlaying)
		{
			particleInstance.Stop();
		}
	}
}
