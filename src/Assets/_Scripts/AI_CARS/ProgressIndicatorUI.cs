using UnityEngine;

// An opponent's marker on the HUD race-progress bar (made from AIBoss/AITutorial's UIIndicatorPrefab):
// slides between startPosition and endPosition by the opponent's share of the race and wears its colour.
// It hangs itself under the UI camera like the other HUD trackers, and goes when its boss is gone.
public class ProgressIndicatorUI : MonoBehaviour
{
	public Transform indicator;
	public Vector3 startPosition = new Vector3(-200f, 0f, 0f);
	public Vector3 endPosition = new Vector3(200f, 0f, 0f);

	[HideInInspector]
	public AIBoss aiBoss;

	private bool _hadBoss;

	private Transform marker { get { return indicator != null ? indicator : transform; } }

	private void Start()
	{
		if (transform.parent == null)
		{
			UICamera uiCamera = FindObjectOfType(typeof(UICamera)) as UICamera;
			if (uiCamera != null)
			{
				transform.parent = uiCamera.transform;
				transform.localScale = Vector3.one;
			}
		}
	}

	private void Update()
	{
		if (aiBoss != null) _hadBoss = true;
		else if (_hadBoss) Destroy(gameObject);
	}

	public void setCollor(Color color)
	{
		foreach (UIWidget widget in GetComponentsInChildren<UIWidget>(true))
		{
			widget.color = color;
		}
	}

	public void setPosition(float positionInPercent)
	{
		marker.localPosition = Vector3.Lerp(startPosition, endPosition, Mathf.Clamp01(positionInPercent));
	}
}
