/*
 * Floating cash label that starts at offset and eases toward the local origin each frame while its
 * panel fades. It is destroyed once it gets close to the origin.
 */
using UnityEngine;

public class UIEarnCash : MonoBehaviour {

	public UIPanel panel;
	public float speed = 1;
	public float fadeOutDamping = 0.1f;
	public int Cash = 10;
	public Vector3 offset = new Vector3(0, -150,0);
	public UILabel label;
	
	[HideInInspector]
	public TopPanel.UILevel uiLevel;
	
	public string format = "[$] {0}";
	
	// Use this for initialization
	void Start () {
		panel.transform.localPosition = offset;
		label.text = string.Format(format, Cash);
	}
	
	// Update is called once per frame
	void Update () {
		// Each frame covers a fraction deltaTime*speed of the remaining distance.
		panel.transform.localPosition = Vector3.Lerp(panel.transform.localPosition, Vector3.zero, Time.deltaTime * speed);
		panel.alpha = Mathf.Lerp(label.alpha, 0, Time.deltaTime * fadeOutDamping);
		
		// A squared distance under 5 means within about 2.24 units; the default offset starts at
		// 22500.
		if(panel.transform.localPosition.sqrMagnitude < 5f){
			GameObject.Destroy(this.gameObject);
		}
		
	}
}
