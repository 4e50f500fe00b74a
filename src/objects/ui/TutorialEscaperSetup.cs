/*
 * Adds a NextStepVisible component to every escaper spawned by the EscapeSpawnManager on this
 * object.
 */
using UnityEngine;

public class TutorialEscaperSetup : MonoBehaviour
{
	private void Start()
	{
		GetComponent<EscapeSpawnManager>().EscaperSpawned += TutorialEscaperSetup_EscaperSpawned;
	}

	private void TutorialEscaperSetup_EscaperSpawned(GameObject go)
	{
		go.AddComponent<NextStepVisible>();
	}
}
