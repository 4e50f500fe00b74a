/*
 * On Awake, fills a 1x1 texture with color and sets it on material 1 of the model's renderer when
 * the renderer has more than two materials. The component then disables itself.
 */
using UnityEngine;

public class CarColor : MonoBehaviour {
	
	public GameObject model;
	public Color color = Color.red;

	void Awake () {
		Texture2D _ColorTexture = new Texture2D( 1, 1 );
		_ColorTexture.SetPixel( 0, 0, color );
		_ColorTexture.Apply();
		if (model != null && model.GetComponent<Renderer> ().materials.Length > 2)
			model.GetComponent<Renderer> ().materials [1].SetTexture ("_MainTex", _ColorTexture);
		enabled = false;
	}
}
