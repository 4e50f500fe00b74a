/*
 * Holds a serializable FadeItem that groups a panel, an animation curve and a speed.
 */
using UnityEngine;

public class UIFadeManager : MonoBehaviour {

	[System.Serializable]
	public class FadeItem{
		public UIPanel panel;
		public AnimationCurve curve;
		private float _t = 0;
		public float speed = 1;
		
		public void play(){
			
		}
	}
	
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
}
