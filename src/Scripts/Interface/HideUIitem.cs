/*
 * Fades two panels toward full alpha while a main camera exists and is enabled, and drops both to
 * 0 when this component is disabled.
 */
using UnityEngine;

public class HideUIitem : MonoBehaviour {
	
	public UIPanel panel1;
	public UIPanel panel2;
	
	void OnDisable()
	{
		panel1.alpha = 0f;
		panel2.alpha = 0f;
	}
	
	void Update()
	{
		if(Camera.main != null && Camera.main.enabled) {
			// Lerping by deltaTime*3 eases each alpha toward 1 without jumping.
			panel1.alpha = Mathf.Lerp(panel1.alpha, 1f, Time.deltaTime * 3f);
			panel2.alpha = Mathf.Lerp(panel2.alpha, 1f, Time.deltaTime * 3f);
		}
	}
}
